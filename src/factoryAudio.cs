using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using UnityEngine.Events;

/// <summary>
/// Single scene-wide music controller. It creates the FMOD instances in Start and switches between
/// ambient and battle music when the room manager's fight delegates fire.
/// </summary>
public class factoryAudio : MonoBehaviour
{
    public static factoryAudio Instance;

    [Header("FMOD Events")]
    [Space(10)]
    [EventRef]
    public string ambMusic;

    [EventRef]
    public string battleMusic;

    [EventRef]
    public string bossMusic;

    [EventRef]
    public string explosion;

    [EventRef]
    public string roomTone;

    [Header("Настройки")]
    [Space(10)]

    [Header("Управление каналами")]
    public bool musicEnable;
    public bool sfxEnable;

    [Space(10)]
    [Header("Громкость каналов")]
    [Range(0, 1)]
    public float musicVolume;
    [Range(0, 1)]
    public float sfxVolume;

    [Header("Управление эмбиентом")]
    [Space(10)]
    public bool rainEnable;

    //Переменные для хранения инстансов эвентов в ФМОД
    private EventInstance ambMusicEvent;
    public EventInstance battleMusicEvent;
    private EventInstance bossMusicEvent;

    private EventInstance roomToneEvent;
    private EventInstance explosionEvent;

    //Переменные для хранения шин
    private FMOD.Studio.Bus musicBus;
    private FMOD.Studio.Bus sfxBus;

    //булевка для фиксации, запущен ли файт
    private bool fightOn = false;
    //для постоянного эмбиента как при создании карты
    private bool ambientOn = false;

    //Переменные для хранения дескриптора эвента
    private FMOD.Studio.EventDescription battleMusicDescr;
    private FMOD.Studio.EventDescription ambMusicDescr;

    //Переменные для хранения дескриптора параметра
    private FMOD.Studio.PARAMETER_DESCRIPTION musicParamDescr;

    //Переменные для хранения инстанса параметра 
    private FMOD.Studio.ParameterInstance battleMusicTrackNumber;

    private FMOD.Studio.ParameterInstance ambientRainParameter;

    //для определения, сколько есть треков
    private float trackCount;


    public UnityEvent fightMusicStartedEvent;
    public UnityEvent fightMusicEndedEvent;


    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // The first instance wins. A later duplicate destroys its whole GameObject, not just this
        // component.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        //создание инстансов эвентов
        ambMusicEvent = RuntimeManager.CreateInstance(ambMusic);
        battleMusicEvent = RuntimeManager.CreateInstance(battleMusic);
        bossMusicEvent = RuntimeManager.CreateInstance(bossMusic);
        explosionEvent = RuntimeManager.CreateInstance(explosion);
        roomToneEvent = RuntimeManager.CreateInstance(roomTone);

        //присвоение шин
        musicBus = RuntimeManager.GetBus("bus:/music");
        sfxBus = RuntimeManager.GetBus("bus:/sfx");

        // Buses are only ever muted here, never unmuted, so an enabled flag leaves the bus as it
        // already was.
        if (!musicEnable)
        {
            musicBus.setMute(true);
        }

        if (!sfxEnable)
        {
            sfxBus.setMute(true);
        }

        musicBus.setVolume(musicVolume);
        sfxBus.setVolume(sfxVolume);

        //получаем дескриптор эвента по инстансу
        battleMusicEvent.getDescription(out battleMusicDescr);
        ambMusicEvent.getDescription(out ambMusicDescr);

        //получение параметра по имени, передача инстанса параметра и дескриптора с типом имени параметра для КОРРЕКТНОЙ работы
        battleMusicEvent.getParameter("Track Number", out battleMusicTrackNumber);
        //получение дескриптора параметра
        battleMusicTrackNumber.getDescription(out musicParamDescr);

        //узнаем, сколько есть треков по максимальному значению параметра трека
        trackCount = musicParamDescr.maximum;

        // Rain is read once at Start as 0 or 1. Changing rainEnable later has no effect.
        ambMusicEvent.getParameter("Rain", out ambientRainParameter);
        if (!rainEnable)
        {
            ambientRainParameter.setValue(0);
        }
        else
        {
            ambientRainParameter.setValue(1);
        }

        //параметр живых бойцов поставить в максимум
        //значит, боем управляет счётчик, а не пробуждение врагов 
        battleMusicEvent.setParameterValue("Alive", 1);


        // Delegates are hooked only if the room manager already exists when Start runs. Otherwise
        // music changes only through direct calls.
        if (GameRoomManager.instance)
        {
            GameRoomManager.instance.delegateFightStarted += playBattleMusic;
            GameRoomManager.instance.delegateFightEnded += playAmbMusic;
        }

        // This first ambient start also goes through stopBattleMusic, so fightMusicEndedEvent
        // fires even though no fight has run.
        playAmbMusic();

    }



    //-------------------------------------------------------------ЭМБИЕНТНАЯ МУЗЫКА----------------------------------------------------------

    public void playAmbMusic()
    {
        // The ambientOn guard makes repeated calls do nothing until stopAmbMusic clears it.
        if (!ambientOn)
        {
            //чтобы бой останавливался при зачистке комнаты с боссом в случае его поражения,
            //а то библиотека не умеет писать паузу больше чем на 6 секунд
            stopBattleMusic();
            fightOn = false;

            ambientOn = true;

            //разрешаем запуск эмбиентной музыки
            ambMusicEvent.start();
            Debug.Log("factory ambient started");

        }
    }

    public void stopAmbMusic()
    {
        ambientOn = false;

        //запрещаем запуск эмбиентной музыки
        ambMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    //------------------------------------------------------------МУЗЫКА БОЯ -------------------------------------------------------------
    public void playBattleMusic()
    {
        // The start event fires on every call, even when a fight is already on and nothing
        // restarts.
        fightMusicStartedEvent.Invoke();
        if (!fightOn)
        {
            fightOn = true;
            // The track is then picked with the float Random.Range, inclusive at both ends. With a
            // maximum of 4, the value can be anything from 1.0 to 4.0, fractions included.
            stopAmbMusic();

            //четкий случайный выбор трека
            battleMusicTrackNumber.setValue(UnityEngine.Random.Range(1.0f, trackCount));

            //запуск трека
            battleMusicEvent.start();

        }

    }

    void OnDestroy()
    {
        stopBattleMusic();
        stopAmbMusic();

        ambMusicEvent.release();
        battleMusicEvent.release();
        bossMusicEvent.release();
        explosionEvent.release();
        roomToneEvent.release();
    }

    public void stopBattleMusic()
    {
        // The ended event fires on every stop, including the stops from playAmbMusic and
        // OnDestroy.
        fightMusicEndedEvent.Invoke();
        fightOn = false;

        battleMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    //-----------------------------------------------------МУЗЫКА БОССА---------------------------------------------
    public void playBossMusic()
    {
        //по желанию, я пока не вижу чёткого смысла в музыке битвы с боссом на данный момент
        bossMusicEvent.start();
    }

    public void stopBossMusic()
    {
        bossMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    //--------------------------------------------------ЗВУК ВЗРЫВА-------------------------------------------
    public void PlayExplosion(Vector3 position)
    {
        // This plays a fresh one-shot from the path each time. The explosionEvent instance is not
        // used here.
        RuntimeManager.PlayOneShot(explosion, position);
    }

}
