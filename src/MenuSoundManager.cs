/*
 * Plays menu button sounds through FMOD. Awake creates one reusable event instance for each event
 * path that is not empty. Each Play_ method starts its instance and does nothing when that path
 * was left empty.
 */
using UnityEngine;

public class MenuSoundManager : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string buttonClick;
    FMOD.Studio.EventInstance buttonClickEvent;

    [FMODUnity.EventRef]
    public string buttonClose;
    FMOD.Studio.EventInstance buttonCloseEvent;

    [FMODUnity.EventRef]
    public string buttonConfirm;
    FMOD.Studio.EventInstance buttonConfirmEvent;

    [FMODUnity.EventRef]
    public string buttonWrong;
    FMOD.Studio.EventInstance buttonWrongEvent;

    [FMODUnity.EventRef]
    public string buttonOpen;
    FMOD.Studio.EventInstance buttonOpenEvent;


    private void Awake()
    {
        // An empty path leaves the instance as its default handle, which isValid rejects in the
        // matching Play_ method.
        if (buttonClick.Length > 0)
            buttonClickEvent = FMODUnity.RuntimeManager.CreateInstance(buttonClick);

        if (buttonClose.Length > 0)
            buttonCloseEvent = FMODUnity.RuntimeManager.CreateInstance(buttonClose);

        if (buttonConfirm.Length > 0)
            buttonConfirmEvent = FMODUnity.RuntimeManager.CreateInstance(buttonConfirm);

        if (buttonWrong.Length > 0)
            buttonWrongEvent = FMODUnity.RuntimeManager.CreateInstance(buttonWrong);

        if (buttonOpen.Length > 0)
            buttonOpenEvent = FMODUnity.RuntimeManager.CreateInstance(buttonOpen);


    }

    /// <summary>
    /// Every call starts the same stored instance rather than creating a new one.
    /// </summary>
    public void Play_buttonClick()
    {
        if (buttonClickEvent.isValid())
            buttonClickEvent.start();
    }

    public void Play_buttonClose()
    {
        if (buttonCloseEvent.isValid())
            buttonCloseEvent.start();
    }

    public void Play_buttonConfirm()
    {

        if (buttonConfirmEvent.isValid())
            buttonConfirmEvent.start();
    }

    public void Play_buttonWrong()
    {
        if (buttonWrongEvent.isValid())
            buttonWrongEvent.start();
    }

    public void Play_buttonOpen()
    {
        if (buttonOpenEvent.isValid())
            buttonOpenEvent.start();
    }
}
