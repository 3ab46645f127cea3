/*
 * Runs as a single persistent object that owns scene changes, level progression, level colouring
 * and game audio. Awake builds static lookup tables from the manifests, creates every AudioSource,
 * and then loads the map or the last scene. Every scene change goes through the public LoadLevel
 * and LoadScene overloads. These set the static sceneToBeLoaded and level flags, then pass them to
 * the private LoadScene(SceneTransition), which either loads at once or starts an animator trigger
 * whose matching Enter…Ended method finishes the load. GameReset clears static state held by other
 * gameplay classes and rebuilds the HUD for the scene being entered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class MasterFlow : MonoBehaviour{ //Master Flow controls gameplay logic

    /// <summary>
    /// The one surviving object; other methods reach its inspector fields through it from static
    /// code.
    /// </summary>
    public static MasterFlow instance;

    public enum SceneTransition { Hardcut, Circle, QuickCircle, Flash, QuickFlash, Black };
    public enum MenuScene { Store, Map };

    /// <summary>
    /// Build index of the scene that was active before the last load; -1 until a transition records
    /// it, which Awake treats as a first launch.
    /// </summary>
    public static int lastLoadedScene = -1;
    public static int sceneToBeLoaded = -1;
    /// <summary>
    /// Index into allLevels; -2 means no level has been entered yet, and ReTextureLevel clamps any
    /// negative value to level 0.
    /// </summary>
    public static int currentLevel = -2; //use this so [-1] stands for the main menu

    [Header("Unlockables")]
    public static Dictionary<string, GameObject> characterMasterList;
    public static Dictionary<string, Color> waterColorsMasterList;
    public UnlockablesManifest unlockables;

    /// <summary>
    /// GameReset reads this to choose between level HUD and ads and menu HUD.
    /// </summary>
    public static bool sceneToBeLoadedIslevel;
    public static bool lastLoadedSceneIsLevel;

    Animator sceneTransitionAnimator;

    public LevelManifest levelManifest;
    public static List<LevelLinked> allLevels;
    /// <summary>
    /// Indexed as [world][group][level], with each group's levels ordered by linked_myIndex.
    /// </summary>
    public static List<List<List<LevelLinked>>> allLevelsNested;
    public static List<Skin> allSkins;
    /// <summary>
    /// Maps each menu to its build index, or to -1 if the configured scene name is not in the build
    /// settings.
    /// </summary>
    public static Dictionary<MenuScene, int> sceneMenuMasterList;

    [Header("Scenes: Menus")]
    public string store;
    public string map;

    [Header("HUD")]
    public Text debugConsole;
    public bool debugFPS;
    public bool debugCharacter;
    public bool debugLevelName;
    public Transform HUDAnchor;
    public Canvas canvas;
    public ProgressBar progressBar;
    public Text progressText;
    int coins;
    public Transform mapButton;
    public Transform toStoreButton;
    public Transform toStoreNotification;
    public Transform fromStoreButton;
    public Transform audioModeButton;
    public Transform audioMode1;
    public Transform audioMode2;
    public Transform audioMode3;
    public Transform audioMode4;
    public Text coinsLabel;
    public Text tipHUD;
    public Transform vipScreen;

    [Header("Level Costumization")]
    public int lineSortingOrder;
    public static Color levelColorR;
    public static Color levelColorG;
    public static Color levelColorB;
    public Color waterLevelColor;
    public Color levelOutlineColor;
    public static Texture2D levelTextureR;
    public static Texture2D levelTextureG;
    public static Texture2D levelTextureB;
    public static Vector2 levelTextureOffset;
    public List<Sprite> boxSprites;
    public static List<Sprite> levelBoxSprites;

    [Header("MUSIC & SFX")]
    public AudioClip music_theme;
    bool inTransitionFlag;
    public AudioClip success1;
    public AudioClip success2;
    public AudioClip success3;
    public AudioClip checkpoint1;
    public AudioClip checkpoint2;
    public AudioClip selectA;
    public AudioClip selectB;
    public AudioClip selectC;
    public AudioClip selectD;
    public AudioClip win1;
    public AudioClip waterEnter;
    public AudioClip waterExit;
    public AudioClip waterLoop;
    public AudioClip drawingLoop;
    /// <summary>
    /// All six water timecodes start at -1 so no time window is open and the water sounds stay
    /// silent until SetWaterSFXTimmings is called.
    /// </summary>
    public static float waterStartSFXTimecodeA = -1;
    public static float waterStartSFXTimecodeB = -1;
    public static float waterStopSFXTimecodeA = -1;
    public static float waterStopSFXTimecodeB = -1;
    public static float waterBackrgoundSFXTimecodeA = -1;
    public static float waterBackrgoundSFXTimecodeB = -1;
    /// <summary>
    /// Holds the pool size until Awake builds the pool, then serves as the round-robin index of the
    /// next pool slot.
    /// </summary>
    private static int audioSourceCount = 15;
    public static List<AudioSource> audioSources;
    public static AudioSource themeMusic;
    public static AudioSource drawingSFX;
    public static AudioSource waterStartSFX;
    public static AudioSource waterStopSFX;
    public static AudioSource waterLoopSFX;
    public static AudioSource waterLoopBackgroundSFX;



    /// <summary>
    /// Any later copy of this object destroys itself before touching shared state, so the statics
    /// are built by only one instance.
    /// </summary>
    void Awake() {

        if (instance == null){
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else{
            Destroy(gameObject); return;
        }


        PlayerData.LoadData();
        coins = PlayerData.GetPlayerCoins();

        characterMasterList = new Dictionary<string, GameObject>();
        foreach (UnlockableCharacter character in unlockables.characters){
            // A duplicate character code name is logged and skipped, while a duplicate colour code
            // name makes Dictionary.Add throw.
            if (characterMasterList.ContainsKey(character.CodeName())){Debug.Log("ERROR: char list contains " + character.CodeName()); continue;}
            characterMasterList.Add(character.CodeName(), character.prefab);
        }
        waterColorsMasterList = new Dictionary<string, Color>();
        foreach (UnlockableColor color in unlockables.colors){
            waterColorsMasterList.Add(color.CodeName(), color.color);
        }

        sceneMenuMasterList = new Dictionary<MenuScene, int>();
        sceneMenuMasterList.Add(MenuScene.Store, GetSceneIndexByName(store));
        sceneMenuMasterList.Add(MenuScene.Map, GetSceneIndexByName(map));

        // Three null slots are created so ReTextureLevel can assign slots 0 to 2 by index.
        levelBoxSprites = new List<Sprite>(); levelBoxSprites.Add(null); levelBoxSprites.Add(null); levelBoxSprites.Add(null);

        allLevels = levelManifest.GetLevelsLinked();
        // Each group list is filtered out of the flat allLevels list by world and group index, so
        // its size follows the manifest's groups, not its level count.
        allLevelsNested = new List<List<List<LevelLinked>>>();
        for(int i = 0; i < levelManifest.allWorlds.Count; i++){
            List<List<LevelLinked>> independentWorlds = new List<List<LevelLinked>>();
            for(int j = 0; j < levelManifest.allWorlds[i].groups.Count; j++){
                independentWorlds.Add(allLevels.Where(x => x.manifest_WorldIndex == i && x.manifest_groupIndex == j).OrderBy(y => y.linked_myIndex).ToList());
            }
            allLevelsNested.Add(independentWorlds);
        }
        
        allSkins = levelManifest.GetSkins();

        sceneTransitionAnimator = GetComponent<Animator>();

        audioSources = new List<AudioSource>();
        for(int i = 0; i < audioSourceCount; i++){
            audioSources.Add(gameObject.AddComponent<AudioSource>());
        }
        // From here on this field is the next pool slot and starts at 0.
        audioSourceCount = 0;

        // The looping sources begin playing at volume 0, so other code only needs to change volume
        // (or, in Update, fade it) and never needs to restart them.
        drawingSFX = gameObject.AddComponent<AudioSource>();
        drawingSFX.loop = true;
        drawingSFX.volume = 0;
        drawingSFX.clip = drawingLoop;
        drawingSFX.pitch = 1.2f;
        drawingSFX.Play();

        waterStartSFX = gameObject.AddComponent<AudioSource>();
        waterStartSFX.clip = waterEnter;
        waterStartSFX.volume = 0.5f;
        waterStopSFX = gameObject.AddComponent<AudioSource>();
        waterStopSFX.clip = waterExit;
        waterStopSFX.volume = 0.5f;
        waterLoopSFX = gameObject.AddComponent<AudioSource>();
        waterLoopSFX.clip = waterLoop;
        waterLoopSFX.loop = true;
        waterLoopSFX.pitch = 1.5f;
        waterLoopSFX.volume = 0;
        waterLoopSFX.Play();
        waterLoopBackgroundSFX = gameObject.AddComponent<AudioSource>();
        waterLoopBackgroundSFX.clip = waterLoop;
        waterLoopBackgroundSFX.loop = true;
        waterLoopBackgroundSFX.volume = 0;
        waterLoopBackgroundSFX.pitch = 1.35f;
        waterLoopBackgroundSFX.Play();


        themeMusic = gameObject.AddComponent<AudioSource>();
        themeMusic.clip = music_theme;
        themeMusic.loop = true;
        themeMusic.volume = 0.12f;
        themeMusic.Play();

        SetAudioMode();
        ReTextureLevel();

        // On first launch the map loads with a hard cut. Otherwise the statics survived, so
        // GameReset runs and the previous scene is reloaded.
        if (lastLoadedScene < 0) { LoadScene(MenuScene.Map, SceneTransition.Hardcut); }
        else { GameReset(); SceneManager.LoadScene(lastLoadedScene); }
    }


    void Update() {

        // The FPS value is timeScale/deltaTime, so it scales with slow motion; each line is
        // included only when its debug flag is set.
        debugConsole.text = (debugFPS ? "FPS: " + (Time.timeScale / Time.deltaTime).ToString("00") : "") +
                            (debugCharacter ? "\n" + PlayerData.GetSelectedCharacter() : "") +
                            (debugLevelName ? "\n" + SceneManager.GetActiveScene().name : "") +
                            "";

        // The displayed coin count eases toward the saved total. Increases round up and decreases
        // round down, so it always reaches the target. Example: 10 toward 100 with deltaTime*5 =
        // 0.08 gives 17.2, shown as 18.
        float nextCoins = Mathf.Lerp(coins, PlayerData.GetPlayerCoins(), Time.deltaTime * 5);
        coins = nextCoins > coins ? Mathf.CeilToInt(nextCoins) : Mathf.FloorToInt(nextCoins);
        instance.coinsLabel.text = coins.ToString("000") + "";

        // Any animator state on layer 0 other than "idle" counts as a running transition.
        bool isInTransition = !sceneTransitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle");
        if (isInTransition != inTransitionFlag){ //on state change
            // HUD and canvas order change only when the state flips. The HUD anchor drops to
            // second-to-last sibling and the canvas sorts at 1001 during a transition, then
            // returns to last and 999.
            HUDAnchor.SetSiblingIndex(canvas.transform.childCount - (isInTransition ? 2 : 1));
            canvas.sortingOrder = isInTransition ? 1001 : 999;
        }
        inTransitionFlag = isInTransition;

        // A one-shot plays only while its window is open and it is not already playing. With the
        // -1 defaults, Time.time < -1 is false, so nothing plays.
        if (!waterStartSFX.isPlaying && Time.time > waterStartSFXTimecodeA && Time.time < waterStartSFXTimecodeB) { waterStartSFX.Play(); }
        if (!waterStopSFX.isPlaying && Time.time > waterStopSFXTimecodeA && Time.time < waterStopSFXTimecodeB) { waterStopSFX.Play(); }

        // The loop fades toward 0.35 from the water start to the water end and toward 0 otherwise;
        // the background loop fades more slowly toward 0.25.
        waterLoopSFX.volume = Mathf.Lerp(waterLoopSFX.volume, Time.time > waterStartSFXTimecodeA && Time.time < waterStopSFXTimecodeB ? 0.35f : 0f, Time.deltaTime * 10);

        waterLoopBackgroundSFX.volume = Mathf.Lerp(waterLoopBackgroundSFX.volume, Time.time > waterBackrgoundSFXTimecodeA && Time.time < waterBackrgoundSFXTimecodeB ? 0.25f : 0f, Time.deltaTime * 5);

    }

    /// <summary>
    /// Marks both the finished level and the first level of its group as completed.
    /// </summary>
    public static void CompleteLevel() {
        PlayerData.AllLevelsCompletedAdd(currentLevel);
        PlayerData.AllLevelsCompletedAdd(allLevels[currentLevel].linked_firstLevelInGroupIndex);

        // The last group of a world sends the player to the map with the next world selected,
        // clamped to the final world. Example: group index 2 in a world of 3 groups gives 3 == 3.
        if (allLevels[currentLevel].manifest_totalGroupCountInWorld == allLevels[currentLevel].manifest_groupIndex + 1) {
            PlayerData.SetMapWorldSelected(Mathf.Min(allLevels[currentLevel].manifest_WorldIndex + 1, allLevelsNested.Count - 1));
            LoadScene(MenuScene.Map, SceneTransition.Circle);
        }
        else{
            LoadLevel(currentLevel + 1, SceneTransition.Flash);        
        }

    }

    /// <summary>
    /// A negative index reloads the active scene and leaves currentLevel unchanged.
    /// </summary>
    public static void LoadLevel(int levelIndex, SceneTransition transition){
        if(levelIndex < 0){ //if level index was not provided, then restart the active scene (-1 -> current scene)
            sceneToBeLoaded = SceneManager.GetActiveScene().buildIndex;
        }
        else{ // actions with level index that is not -1
            currentLevel = levelIndex;
            sceneToBeLoaded = allLevels[levelIndex].scene_BuildIndex;
        }

        // The previous "is level" flag is copied before it is overwritten; each loader keeps this
        // order.
        lastLoadedSceneIsLevel = sceneToBeLoadedIslevel;
        sceneToBeLoadedIslevel = true;

        LoadScene(transition);
    }

    /// <summary>
    /// Loads any build index; the caller states whether it is a level.
    /// </summary>
    public static void LoadScene(int sceneIndex, bool sceneIslevel, SceneTransition transition) {
        sceneToBeLoaded = sceneIndex;
        lastLoadedSceneIsLevel = sceneToBeLoadedIslevel;
        sceneToBeLoadedIslevel = sceneIslevel;
    
        LoadScene(transition);
    }

    /// <summary>
    /// Throws KeyNotFoundException if Awake has not filled sceneMenuMasterList.
    /// </summary>
    public static void LoadScene(MenuScene menu, SceneTransition transition) {
        sceneToBeLoaded = sceneMenuMasterList[menu];
        lastLoadedSceneIsLevel = sceneToBeLoadedIslevel;
        sceneToBeLoadedIslevel = false;
    
        LoadScene(transition);

    }

    /// <summary>
    /// Picks colours, textures and a texture offset from the current world's skin.
    /// </summary>
    static void ReTextureLevel(){
        // Negative levels, such as menus, use level 0.
        int index = Mathf.Max(0, currentLevel);

        int theme = allLevels[index].manifest_WorldIndex;

        // Gives a fixed pseudo-random offset for each level. |sin| or |cos| of a large multiple of
        // index² picks a value between 100 and 100000; after times π, truncation and % 100, x and
        // y lie in 0..99.
        float x = Mathf.Lerp(100, 100000, Mathf.Abs(Mathf.Sin(1 + index * index * 456f))) * Mathf.PI;
        float y = Mathf.Lerp(100, 100000, Mathf.Abs(Mathf.Cos(1 + index * index * 789f))) * Mathf.PI;
        x = (int) x % 100;
        y = (int) y % 100;
        levelTextureOffset = new Vector2(x, y);
        // The three channels rotate through skin colours 1..3 and textures 0..2. Example: index 4
        // gives R=colors[2], G=colors[3], B=colors[1] and textures 1, 2, 0.
        levelColorR = allSkins[theme].colors[1 + (index + 0) % 3];
        levelColorG = allSkins[theme].colors[1 + (index + 1) % 3];
        levelColorB = allSkins[theme].colors[1 + (index + 2) % 3];
        levelTextureR = allSkins[theme].textures[(index + 0) % 3];
        levelTextureG = allSkins[theme].textures[(index + 1) % 3];
        levelTextureB = allSkins[theme].textures[(index + 2) % 3];

        // Unlike the offset, box sprites are drawn at random on every call.
        levelBoxSprites[0] = instance.boxSprites[UnityEngine.Random.Range(0, instance.boxSprites.Count)];
        levelBoxSprites[1] = instance.boxSprites[UnityEngine.Random.Range(0, instance.boxSprites.Count)];
        levelBoxSprites[2] = instance.boxSprites[UnityEngine.Random.Range(0, instance.boxSprites.Count)];
    }


    /// <summary>
    /// Runs on every scene change. It updates progress, ads and HUD for sceneToBeLoaded and clears
    /// static gameplay state left by the scene being left.
    /// </summary>
    static void GameReset() { 

        // The maximum level only increases.
        if(currentLevel > PlayerData.GetMaxLevel()){
            PlayerData.SetMaxLevel(currentLevel);
            PlayerData.SetMaxGroup(allLevels[currentLevel].manifest_independentGroupIndex);
        }

        AnalyticsManager.CheckLevels();
        if (sceneToBeLoadedIslevel) { AdsManager.ShowBanner(); }
        else { AdsManager.HideAd(); }
        
        instance.progressBar.Enable(sceneToBeLoadedIslevel);
        // Levels show group progress as "group/total", for example "2/5"; menus show nothing.
        instance.progressText.text = !sceneToBeLoadedIslevel ? "" : (allLevels[currentLevel].manifest_groupIndex + 1) + "/" + allLevels[currentLevel].manifest_totalGroupCountInWorld;

        ReTextureLevel();
        
        // Map button is hidden on both menus, to-store button in the store, from-store button
        // outside the store, and the audio button outside both menus.
        instance.mapButton.gameObject.SetActive(sceneToBeLoaded != sceneMenuMasterList[MenuScene.Map] && sceneToBeLoaded != sceneMenuMasterList[MenuScene.Store]);
        instance.toStoreButton.gameObject.SetActive(sceneToBeLoaded != sceneMenuMasterList[MenuScene.Store]);
        instance.fromStoreButton.gameObject.SetActive(sceneToBeLoaded == sceneMenuMasterList[MenuScene.Store]);
        instance.audioModeButton.gameObject.SetActive(sceneToBeLoaded == sceneMenuMasterList[MenuScene.Map] || sceneToBeLoaded == sceneMenuMasterList[MenuScene.Store]);
        // A badge shows if any unowned character costs more than 0 and strictly less than the
        // current coins, or if the player is VIP and the 24-hour collect time has run out.
        bool storeNotificationFlag = false;
        foreach (UnlockableCharacter character in instance.unlockables.characters){
            if(!PlayerData.AllCharactersContainsName(character.CodeName()) && character.price < PlayerData.GetPlayerCoins() && character.price > 0){
                storeNotificationFlag = true;
            }
            if (PlayerData.GetVipCollectTimeInSeconds_Remaining24H() == 0 && PlayerData.GetPlayerVIP()) {
                storeNotificationFlag = true;
            }
        }
        instance.toStoreNotification.gameObject.SetActive(storeNotificationFlag);

        //clear HUD tip
        instance.tipHUD.text = "";

        //config a global list of occupied nodes so no ball can spawn in node used by another
        Ball.occupiedNodes = null;
        // These statics would otherwise carry objects from the previous scene into the next one.
        Ball.allBalls = null;
        Ball.managed = false;


        //clear particles that might be left in the scene, or else the new Geometry object might get added to them by static accident
        SubParticle.allParticles = null;

        LevelManager.activeGeometry = null;
        LevelManager.previousGeometry = null;
        LevelManager.activeCombinationIndex = -1;
        LevelManager.previousCombinationIndex = -1;

        LiquidFX.wobbleAmplitude = 0; // fix the leak of weirdly tainted resized liquidFX
        
        // Resets the windows so water sounds from the previous scene stop.
        waterStartSFXTimecodeA = -1;
        waterStartSFXTimecodeB = -1;
        waterStopSFXTimecodeA = -1;
        waterStopSFXTimecodeB = -1;
        waterBackrgoundSFXTimecodeA = -1;
        waterBackrgoundSFXTimecodeB = -1;


        PopUpManager.DeactivateAll();
    }






    /// <summary>
    /// Hardcut and the Quick variants load at once. Circle, Flash and Black only start the enter
    /// animation; the load is done later by EnterCircleWipeEnded, EnterFlashEnded or
    /// EnterBlackEnded.
    /// </summary>
    static void LoadScene(SceneTransition transition) {
        switch (transition) {
            case SceneTransition.Hardcut:
                // Unity finishes the load on the next frame, so GameReset clears statics before
                // the new scene's objects initialise. Hardcut does not update lastLoadedScene.
                SceneManager.LoadScene(sceneToBeLoaded);
                GameReset();
                break;
            case SceneTransition.Circle:
                instance.sceneTransitionAnimator.SetTrigger("enterCircle");
                break;
            case SceneTransition.Flash:
                instance.sceneTransitionAnimator.SetTrigger("enterFlash");
                break;
            case SceneTransition.Black:
                instance.sceneTransitionAnimator.SetTrigger("enterBlack");
                break;
            // The exit trigger is delayed by about one frame with Invoke, so it fires once the new
            // scene is in place.
            case SceneTransition.QuickCircle:
                lastLoadedScene = SceneManager.GetActiveScene().buildIndex;
                SceneManager.LoadScene(sceneToBeLoaded);
                GameReset();
                instance.Invoke("ExitCircle", Time.deltaTime);
                break;
            case SceneTransition.QuickFlash:
                lastLoadedScene = SceneManager.GetActiveScene().buildIndex;
                SceneManager.LoadScene(sceneToBeLoaded);
                GameReset();
                instance.Invoke("ExitFlash", Time.deltaTime);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same steps as QuickCircle, but run after the enter wipe has covered the screen.
    /// </summary>
    public void EnterCircleWipeEnded() { 
        lastLoadedScene = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(sceneToBeLoaded);
        GameReset();
        instance.Invoke("ExitCircle", Time.deltaTime);
    }

    /// <summary>
    /// GameReset runs before the load call here, which still works because the load completes on
    /// the next frame.
    /// </summary>
    public void EnterFlashEnded() { 
        GameReset();
        lastLoadedScene = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(sceneToBeLoaded);
        instance.Invoke("ExitFlash", Time.deltaTime);
    }

    /// <summary>
    /// Black has no exit trigger.
    /// </summary>
    public void EnterBlackEnded() { 
        GameReset();
        lastLoadedScene = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(sceneToBeLoaded);
    }
    
    void ExitCircle() { sceneTransitionAnimator.SetTrigger("exitCircle"); }
    void ExitFlash() { instance.sceneTransitionAnimator.SetTrigger("exitFlash"); }

    /// <summary>
    /// Cycles 0→1→2→3→0: all on, music muted, effects muted, both muted.
    /// </summary>
    public void ToggleAudioMode() { PlayerData.SetAudioMode((PlayerData.GetAudioMode() + 1) % 4); SetAudioMode(); }
    /// <summary>
    /// Icons are not in mode order: audioMode2 shows for mode 2 and audioMode3 for mode 1.
    /// </summary>
    void SetAudioMode() {
        int mode = PlayerData.GetAudioMode();
        audioMode1.gameObject.SetActive(mode == 0);
        audioMode2.gameObject.SetActive(mode == 2);
        audioMode3.gameObject.SetActive(mode == 1);
        audioMode4.gameObject.SetActive(mode == 3);
        MuteMusic(mode == 1 || mode == 3);
        MuteSFX(mode == 2 || mode == 3);
    }
    public static void MuteMusic(bool val) { themeMusic.mute = val; }
    /// <summary>
    /// Covers the pool and every named effect source, but not themeMusic.
    /// </summary>
    public static void MuteSFX(bool val) { foreach (AudioSource clip in audioSources) { clip.mute = val; }  drawingSFX.mute = val; waterStartSFX.mute = val; waterStopSFX.mute = val; waterLoopSFX.mute = val; waterLoopBackgroundSFX.mute = val;}

    public static void KillSFX() { PlayAudioClip(instance.success3, 0.6f, 0.5f); }
    public static void BoxWinSFX() { PlayAudioClip(instance.checkpoint2, 1.5f, 0.5f); }

    /// <summary>
    /// Takes the next pool slot, stops whatever it was playing and advances the index modulo the
    /// pool size. Example: with 15 sources, the 16th call reuses slot 0.
    /// </summary>
    public static void PlayAudioClip(AudioClip clip, float pitch, float volume){
        audioSources[audioSourceCount].Stop();
        audioSources[audioSourceCount].clip = clip;
        audioSources[audioSourceCount].volume = volume;
        audioSources[audioSourceCount].pitch = pitch;
        audioSources[audioSourceCount].Play();
        audioSourceCount = (audioSourceCount + 1) % audioSources.Count;
    }

    /// <summary>
    /// Volume is not set here, so the slot keeps whatever volume it had from its last use.
    /// </summary>
    public static void PlayAudioClip(AudioClip clip){
        audioSources[audioSourceCount].Stop();
        audioSources[audioSourceCount].clip = clip;
        audioSources[audioSourceCount].pitch = 1;
        audioSources[audioSourceCount].Play();
        audioSourceCount = (audioSourceCount + 1) % audioSources.Count;
    }

    /// <summary>
    /// Example: start=10, end=15 gives enter sound between 10 and 10.5, exit between 14 and 15,
    /// loop between 10 and 15, and background from now until 15.
    /// </summary>
    public static void SetWaterSFXTimmings(float start, float end){
        waterStartSFXTimecodeA = start;
        waterStartSFXTimecodeB = start + 0.5f;
        waterStopSFXTimecodeA = end - 1;
        waterStopSFXTimecodeB = end;
        waterBackrgoundSFXTimecodeA = Time.time;
        waterBackrgoundSFXTimecodeB = end;
    }



    /// <summary>
    /// Takes the file name from the build path and drops everything after its first dot, for
    /// example "Assets/Scenes/Map.unity" gives "Map".
    /// </summary>
    public static string GetSceneNameByIndex(int index) {
        return SceneUtility.GetScenePathByBuildIndex(index).Split('/').LastOrDefault().Split('.').FirstOrDefault();
    }

    /// <summary>
    /// Linear scan of the build settings; returns the first match, or -1 if none.
    /// </summary>
    public static int GetSceneIndexByName(string name) {
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++) {
            if (name == GetSceneNameByIndex(i)) { return i; }
        }
        return -1;
    }
}
