/*
 * Acts as one persistent service hub: the first instance to run Start claims a static slot,
 * survives scene loads, looks up components on its own GameObject and loads the settings, and each
 * static property then reads its value from that slot. Starting a game, whether new or from a save
 * slot, clears GameDataUtil's caches, loads that slot's GameData, records the slot, and then
 * creates a persistent GameMaster object. Settings are written back through PersistenceManager on
 * pause or quit, but only when marked dirty. Each static property dereferences the instance, so
 * callers must run after Start has set it; isNull lets them check first.
 */
using UnityEngine;

public class CoreSystems : MonoBehaviour
{
    public CurrentGameInfo currentGameInfo;

    public PlayableCharacter[] playableCharacters;


    public Camera mainCameraPrefab;
    /// <summary>
    /// Start leaves this unset; it is filled only through the MainCamera setter.
    /// </summary>
    private Camera mainCamera;

    public LayerMask mainCameraMask;

    private GameMaster gameMaster;



    /// <summary>
    /// Private but serialized, so it is set in the inspector and read only through
    /// PlayerPrefabName.
    /// </summary>
    [SerializeField]
    private string playerPrefabName;
    public LayerMask sensorsRaycastMask;
    public LayerMask physicsRaycastMask;
    /// <summary>
    /// A plain int, unlike the LayerMask fields above, and returned unchanged by
    /// DestructibleWallsLayer.
    /// </summary>
    public int destructibleWallsLayer;


    /// <summary>
    /// Assigned only through the PrefabsContainer setter, unlike the next three, which Start
    /// fetches from this GameObject.
    /// </summary>
    private PrefabsContainer prefabsContainer;
    private AssetContainer assetContainer;
    private Constants constants;
    /// <summary>
    /// Serialized so the current slot and its data show in the inspector; both are replaced each
    /// time a game starts.
    /// </summary>
    [SerializeField]
    private SaveSlot gameDataSlot;
    [SerializeField]
    private GameData gameData;
    private GameDataUtil gameDataUtil;
    public GlobalGameData globalGameData;
    public GlobalGameSetings globalGameSettings;
    public GameSettings gameSettings;
    private SoundManager soundManager;

    private MapManager mapManager;
    /// <summary>
    /// The slot that every static property reads; it stays null until the first Start runs.
    /// </summary>
    private static CoreSystems instance;



    /// <summary>
    /// When set, Start immediately loads save slot A and creates the GameMaster.
    /// </summary>
    public bool startGameMaster = false;
    public bool spawnPlayer = false;
    public bool clearSaveData = false;

    /// <summary>
    /// Read here in Start and also by GameDataUtil when it derives unlocks, through the
    /// UnlockEverything property.
    /// </summary>
    public bool unlockEverything = false;

    public float gameplayDepth;
    private CameraPlayerFollower playerCamera;



    public Shader flashingSpriteShader;

    /******************************************************************************
     * Properties
     ******************************************************************************/

    public static CurrentGameInfo CurrentGameInfo
    {
        get { return instance.currentGameInfo; }
    }

    public static PlayableCharacter[] PlayableCharacters
    {
        get { return instance.playableCharacters; }
    }

    public static Camera MainCameraPrefab
    {
        get { return instance.mainCameraPrefab; }
    }


    public static Camera MainCamera
    {
        get { return instance.mainCamera; }
        set { instance.mainCamera = value; }
    }

    public static LayerMask MainCameraMask
    {
        get { return instance.mainCameraMask; }
    }


    public static GameMaster GameMaster
    {
        get { return instance.gameMaster; }
    }

    public static string PlayerPrefabName
    {
        get { return instance.playerPrefabName; }
    }
    public static int DestructibleWallsLayer
    {
        get { return instance.destructibleWallsLayer; }
    }

    public static PrefabsContainer PrefabsContainer
    {       
        get { return instance.prefabsContainer; }
        set { instance.prefabsContainer = value; }
    }

    public static AssetContainer AssetContainer
    {
        get { return instance.assetContainer; }
    }

    public static Constants Constants
    {
        get { return instance.constants; }
    }

    public static SaveSlot GameDataSlot
    {
        get { return instance.gameDataSlot; }
    }

    public static GameData GameData
    {
        get { return instance.gameData; }
    }

    public static GameDataUtil GameDataUtil
    {
        get { return instance.gameDataUtil; }
    }

    public static GlobalGameData GlobalGameData
    {
        get { return instance.globalGameData; }
    }

    public static GlobalGameSetings GlobalGameSetings
    {
        get { return instance.globalGameSettings; }
    }

    public static GameSettings GameSettings
    {
        get { return instance.gameSettings; }
    }

    public static SoundManager SoundManager
    {
        get { return instance.soundManager; }
    }

    public static MapManager MapManager
    {
        get { return instance.mapManager; }
        set { instance.mapManager = value; }
    }

    public static PlayerData PlayerData
    {
        // Goes through GameDataUtil's property rather than its field, so the unlocks are derived
        // from the loaded save before they are returned.
        get { return instance.gameDataUtil.PlayerData; }
    }

    public static bool UnlockEverything
    {
        get { return instance.unlockEverything; }
    }

    /*
     * Should player be spawned in game master?
     */
    public static bool SpawnPlayer
    {
        get { return instance.spawnPlayer; }
    }

    public static float GameplayDepth
    {
        get { return instance.gameplayDepth; }
    }

    public static CameraPlayerFollower PlayerCamera
    {
        get { return instance.playerCamera; }
        set { instance.playerCamera = value; }
    }

    public static Shader FlashingSpriteShader
    {
        get { return instance.flashingSpriteShader; }
    }

    public static bool isNull()
    {
        return instance == null;
    }


    /******************************************************************************
    * Methods
    ******************************************************************************/

    public GUISkin guiSkin;

    public static GUISkin GuiSkin
    {
        get { return instance.guiSkin; }
    }

    void Start()
    {
        // The return keeps a second copy from overwriting instance or running the setup below.
        if (instance != null)
        {
            Destroy(gameObject); // there is already an instance, therefore destroy
            return;
        }

        Time.timeScale = 1f;
        Application.targetFrameRate = 100;

        instance = this;
        DontDestroyOnLoad(this);

        // These lookups must come before the unlock and game-start steps below, which call into
        // gameDataUtil.
        constants = gameObject.GetComponent<Constants>();
        gameDataUtil = gameObject.GetComponent<GameDataUtil>();
        soundManager = gameObject.GetComponent<SoundManager>();
        assetContainer = gameObject.GetComponent<AssetContainer>();

        // Load game settings
        gameSettings = PersistenceManager.LoadGameSettings();

        // This acts on PlayerData before any GameData is loaded; GameDataUtil repeats it each time
        // it derives unlocks while the flag is set.
        if (unlockEverything)
        {
            gameDataUtil.UnlockEverything();
        }

        if (startGameMaster)
        {
            startGame(SaveSlot.A);
        }
    }
    
    Vector3 lastMousePosition;
    float lastMouseMovetime;
    public float hideMouseIfNotMovedSeconds;
    /// <summary>
    /// Shows the cursor on any mouse movement and hides it once the mouse has been still for
    /// hideMouseIfNotMovedSeconds. With a setting of 3 and a last move at 10.0 s, the cursor hides
    /// on the first frame after 13.0 s. Unscaled real time is used, so this still works while
    /// timeScale is 0.
    /// </summary>
    void Update()
    {
        if (lastMousePosition != Input.mousePosition)
        {
            lastMouseMovetime = Time.realtimeSinceStartup;
            if (!Screen.showCursor)
            {
                Screen.showCursor = true;
            }
        }

        else if (lastMouseMovetime + hideMouseIfNotMovedSeconds < Time.realtimeSinceStartup)
        {
            if (Screen.showCursor)
            {
                Screen.showCursor = false;
            }
        }

        lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Formats seconds as hours:minutes:seconds.hundredths. For 90.5 the span is 1 min, 30 s and
    /// 500 ms, which gives "00:01:30.50". Whole days go to TimeSpan.Days, which the format does not
    /// print.
    /// </summary>
    public static string formatSeconds(float seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromMilliseconds(seconds * 1000);

        return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}",
                         t.Hours,
                         t.Minutes,
                         t.Seconds,
                         t.Milliseconds / 10);
    }
    void OnApplicationPause(bool paused)
    {
        // Settings are written only when the app is being paused, not when it resumes.
        if (paused && gameSettings.isDirty)
        {
            PersistenceManager.SaveGameSettings(gameSettings);
        }
    }

    void OnApplicationQuit()
    {
        if (gameSettings.isDirty)
        {
            PersistenceManager.SaveGameSettings(gameSettings);
        }
    }

    /// <summary>
    /// Loads the slot's existing data first and then overwrites only the character, suit, mode
    /// flags and hp, so the other fields keep whatever LoadGameData returned for that slot.
    /// </summary>
    public static void startNewGame(SaveSlot saveSlot, bool hardCore, bool showGameTime, Character character, CharacterSuit suit)
    {        
        // The caches are cleared before gameData is replaced, so their next rebuild reads the
        // newly loaded data.
        GameDataUtil.clearData();
        instance.gameData = PersistenceManager.LoadGameData(saveSlot);
        instance.gameDataSlot = saveSlot;
        CoreSystems.CurrentGameInfo.lastPlayedSlot = saveSlot;
        instance.gameData.SetGameOptions(character.ToString(), suit.ToString(), hardCore, showGameTime, Constants.START_HP);
        instance.startGame();
    }
    
    public static void startGame(SaveSlot saveSlot)
    {
        GameDataUtil.clearData();
        instance.gameData = PersistenceManager.LoadGameData(saveSlot);
        instance.gameDataSlot = saveSlot;
        CoreSystems.CurrentGameInfo.lastPlayedSlot = saveSlot;
        instance.startGame();
    }

    /// <summary>
    /// Creates a fresh GameMaster on a new GameObject and keeps it across scene loads; the
    /// gameMaster reference always points to the one created most recently.
    /// </summary>
    private void startGame()
    {
        GameObject master = new GameObject();
        master.name = "GameMaster";
        instance.gameMaster = master.AddComponent<GameMaster>();
        DontDestroyOnLoad(master);
    }

    public static bool RaycastWalls(Vector3 start, Vector3 end)
    {
        return RaycastBase(start, end, instance.physicsRaycastMask);
    }

    public static bool RaycastSensors(Vector3 start, Vector3 end)
    {
        return RaycastBase(start, end, instance.sensorsRaycastMask);
    }

    /// <summary>
    /// Casts only along the segment from start to end: the direction is normalized and the length
    /// is the distance between them. With start (0,0,0) and end (0,0,5), the ray goes along +z for
    /// 5 units, and any collider in layerMask within that span counts as a hit.
    /// </summary>
    public static bool RaycastBase(Vector3 start, Vector3 end, LayerMask layerMask)
    {
        float rayLength = (start - end).magnitude;

        RaycastHit rayHit;
        bool hitSomething = Physics.Raycast(start, (end - start).normalized, out rayHit, rayLength, (int)layerMask);
        if (hitSomething)
        {
            return true;

        }
        else
        {
            return false;
        }

    }

}
