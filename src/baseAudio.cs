/*
 * Scene-persistent FMOD audio manager that starts music and room tone, sets mute and volume on the
 * music and sfx buses, and plays GUI sounds on number keys. Awake keeps the first instance in
 * Instance and destroys later copies. Start creates every event instance from its EventRef path,
 * sets up the buses and starts the two background events. OnDestroy stops those two with fade-out
 * and releases every instance.
 */
using FMODUnity;
using UnityEngine;
using FMOD.Studio;
using UnityEngine.Events;

public class baseAudio : MonoBehaviour
{
    public static baseAudio Instance;

    //----------------------------------
    [Header("FMOD Events"), Space(10)]
    [EventRef] public string mainMusic;
    /// <summary>
    /// EventRef marks these strings as FMOD event paths chosen in the inspector.
    /// </summary>
    [EventRef] public string roomTone;

    [Header("GUI")]
    [EventRef] public string gui_open;
    [EventRef] public string gui_click;
    [EventRef] public string gui_confirm;
    [EventRef] public string gui_wrong;
    [EventRef] public string gui_close;

    //----------------------------------
    [Header("Настройки"), Space(10)]
    [Header("Управление каналами")]
    public bool musicEnable;
    /// <summary>
    /// Read only in Start: a false flag mutes its bus then, and later changes have no effect.
    /// </summary>
    public bool sfxEnable;

    [Space(10), Header("Громкость каналов")]
    [Range(0f, 1f)] public float musicVolume;
    /// <summary>
    /// Volume from 0 to 1, applied to its bus once in Start.
    /// </summary>
    [Range(0f, 1f)] public float sfxVolume;

    //----------------------------------
    private FMOD.Studio.EventInstance mainMusicEvent;
    /// <summary>
    /// Instances created in Start and released in OnDestroy.
    /// </summary>
    private FMOD.Studio.EventInstance roomToneEvent;

    private EventInstance gui_open_event;
    private EventInstance gui_click_event;
    private EventInstance gui_confirm_event;
    private EventInstance gui_wrong_event;
    private EventInstance gui_close_event;

    private FMOD.Studio.Bus musicBus;
    /// <summary>
    /// Found by the paths bus:/music and bus:/sfx, which must exist in the loaded FMOD project.
    /// </summary>
    private FMOD.Studio.Bus sfxBus;
    //----------------------------------


    void Awake()
    {
        //Помечаем объект как независимый от сцены
        DontDestroyOnLoad(this.gameObject);

        //Если нет другого экземпляра этого менеджера, то создаем экземпляр
        if (Instance == null)
        {
            Instance = this;
        }
        //Если экземпляр объекта уже существует, то уничтожаем объект
        else if (Instance != this)
        {
            // A second copy removes itself, so Instance keeps pointing at the first manager.
            Destroy(this.gameObject);
        }
    }



    void Start()
    {
        // Each GUI sound has a single instance that is reused, so pressing its key again restarts
        // that same instance.
        mainMusicEvent = RuntimeManager.CreateInstance(mainMusic);
        roomToneEvent = RuntimeManager.CreateInstance(roomTone);

        gui_open_event = RuntimeManager.CreateInstance(gui_open);
        gui_click_event = RuntimeManager.CreateInstance(gui_click);
        gui_confirm_event = RuntimeManager.CreateInstance(gui_confirm);
        gui_wrong_event = RuntimeManager.CreateInstance(gui_wrong);
        gui_close_event = RuntimeManager.CreateInstance(gui_close);

        // Find mixer "buses" 
        musicBus = RuntimeManager.GetBus("bus:/music");
        sfxBus = RuntimeManager.GetBus("bus:/sfx");

        //Выключение каналов
        if (!musicEnable) { musicBus.setMute(true); }
        // Mute and volume are set separately, so a muted bus still keeps its volume value.
        if (!sfxEnable) { sfxBus.setMute(true); }

        // Громкость каналов
        musicBus.setVolume(musicVolume);
        sfxBus.setVolume(sfxVolume);

        mainMusicEvent.start();
        roomToneEvent.start();
    }

    void Update()
    {
        // Keys 1 to 5 play open, click, confirm, wrong and close in that order.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            gui_open_event.start();
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            gui_click_event.start();
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            gui_confirm_event.start();
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            gui_wrong_event.start();
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            gui_close_event.start();
        }
    }

    void OnDestroy()
    {
        // ALLOWFADEOUT lets the two background events fade out before they are released.
        mainMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        roomToneEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        // The GUI instances are released without an explicit stop.
        mainMusicEvent.release();
        roomToneEvent.release();
        gui_open_event.release();
        gui_click_event.release();
        gui_confirm_event.release();
        gui_wrong_event.release();
        gui_close_event.release();
    }
}
