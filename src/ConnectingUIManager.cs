/*
 * Loading screen log. Enabling it turns on the analog glitch and logo and disabling turns them
 * off, while AddText appends a line and fires a camera glitch.
 */
using Kino;
using TMPro;
using UnityEngine;

public class ConnectingUIManager : MonoBehaviour
{
    public TextMeshProUGUI loadingTexts;
    public UI_CamGlitch camGlitch;
    public AnalogGlitch analogGlitch;
    public GameObject cyberCorpLogo;

    private void OnEnable()
    {
        if (analogGlitch)
            analogGlitch.enabled = true;
        if (cyberCorpLogo)
            cyberCorpLogo.SetActive(true);
    }
    private void OnDisable()
    {
        if (analogGlitch)
            analogGlitch.enabled = false;
        if (cyberCorpLogo)
            cyberCorpLogo.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        loadingTexts.text = string.Empty;
    }

    public void AddText(string in_text)
    {
        loadingTexts.text += in_text + "\n";

        // ReferenceEquals tests the plain C# reference, not Unity's destroyed-object check.
        if (ReferenceEquals(camGlitch, null))
            return;

        camGlitch.Glitch();
    }
}
