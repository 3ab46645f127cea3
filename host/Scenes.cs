// The host's scenes: the build list, and each scene's objects built in code as the scene file would hold
// them, fields and buttons wired. Art and sound are blank placeholders (names only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Set while Master is built and read by Map, Store and IAPManager, so Map and Store expect
    /// Master's scene to have been built earlier in the same run. Without it, Store's loop over
    /// coinPacks would throw.
    /// </summary>
    static UnlockablesManifest unlockables;
    static LevelManifest levels;

    /// <summary>
    /// Registration order gives the build indices: Master 0, Map 1, Store 2, and the four levels 3
    /// to 6. This is why Levels sets minIndex to 3.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Assets/Scenes/Master.unity", Master);
        Engine.AddScene("Assets/Scenes/Map.unity", Map);
        Engine.AddScene("Assets/Scenes/Store.unity", Store);
        Engine.AddScene("Assets/Scenes/Levels/Forest_1_1.unity", ForestCup);
        Engine.AddScene("Assets/Scenes/Levels/Forest_1_2.unity", ForestButton);
        Engine.AddScene("Assets/Scenes/Levels/Forest_2_1.unity", ForestPlank);
        Engine.AddScene("Assets/Scenes/Levels/Desert_1_1.unity", DesertSlider);
    }

    // a scene holds local values: placed under its parent, at (x, y), unscaled and unrotated there
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool ui = false)
    {
        // UI objects get a RectTransform from the start instead of a plain Transform.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // The parent is set before the local values, so x and y are relative to it; with no parent
        // they are world values.
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    static GameObject UI(string name, Transform parent) => Obj(name, parent, ui: true);

    static Text Label(string name, Transform parent) => UI(name, parent).AddComponent<Text>();
    static Image Img(string name, Transform parent) => UI(name, parent).AddComponent<Image>();

    /// <summary>
    /// Every button gets an Image and a Button. The click listener is optional and can be added
    /// later with On.
    /// </summary>
    static GameObject Btn(string name, Transform parent, UnityAction onClick = null)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return go;
    }

    /// <summary>
    /// The object must already carry a Button, as Btn gives it; otherwise GetComponent returns null
    /// and this throws.
    /// </summary>
    static void On(GameObject go, UnityAction onClick) => go.GetComponent<Button>().onClick.AddListener(onClick);

    // blank art and sound for every Sprite and AudioClip field left empty
    static T Blank<T>(T o)
    {
        // Fills only public fields that are null, each with a new object named after its field.
        // Fields already set and fields of other types keep their values.
        foreach (var f in o.GetType().GetFields().Where(f => f.GetValue(o) == null))
            if (f.FieldType == typeof(Sprite)) f.SetValue(o, new Sprite { name = f.Name });
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(o, new AudioClip { name = f.Name });
        return o;
    }

    // what the editor does when a bake or generate flag is ticked in the inspector
    public static void Validate(object o) => o.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

    static Camera MainCamera(float size)
    {
        var go = Obj("Main Camera", null, 0, 0);
        // The tag lets Camera.main find this camera, which Program.Draw relies on.
        go.tag = "MainCamera";
        // Obj put the camera at the origin; z -10 moves it back from the scene's objects at z 0.
        go.transform.position = new Vector3(0, 0, -10);
        var camera = go.AddComponent<Camera>();
        camera.orthographicSize = size;
        return camera;
    }

    static void Master()
    {
        // The root is made without Obj and keeps its default transform.
        var root = new GameObject("MasterFlow");
        var flow = Blank(root.AddComponent<MasterFlow>());
        var animator = root.AddComponent<Animator>();
        animator.AddClip("enterCircle", "circleIn", 0.4f, "EnterCircleWipeEnded", "circle");
        animator.AddClip("exitCircle", "circleOut", 0.4f);
        animator.AddClip("enterFlash", "flashIn", 0.2f, "EnterFlashEnded", "flash");
        animator.AddClip("exitFlash", "flashOut", 0.2f);
        animator.AddClip("enterBlack", "blackIn", 0.3f, "EnterBlackEnded");
        flow.store = "Store";
        flow.map = "Map";
        // Chained assignments also keep both manifests in the static fields for the Map and Store
        // scenes and for IAPManager.
        flow.unlockables = unlockables = Unlockables();
        flow.levelManifest = levels = Levels();
        flow.boxSprites = new List<Sprite> { new Sprite { name = "boxA" }, new Sprite { name = "boxB" }, new Sprite { name = "boxC" } };
        flow.waterLevelColor = new Color(1, 1, 1, 0.5f);
        flow.debugLevelName = true;

        flow.canvas = UI("HUD", root.transform).AddComponent<Canvas>();
        Img("Transition", flow.canvas.transform);
        var hud = flow.HUDAnchor = UI("HUDAnchor", flow.canvas.transform).transform;
        flow.progressBar = Blank(UI("ProgressBar", hud).AddComponent<ProgressBar>());
        // Five stage images, Stage0 to Stage4, are added to the progress bar's list in that order.
        for (int i = 0; i < 5; i++) flow.progressBar.levelsImgs.Add(Img("Stage" + i, flow.progressBar.transform));
        flow.progressText = Label("ProgressText", hud);
        flow.mapButton = HudButton("MapButton", hud, ButtonHUD.WhereTo.Map);
        flow.toStoreButton = HudButton("StoreButton", hud, ButtonHUD.WhereTo.Store);
        flow.toStoreNotification = Img("Notification", flow.toStoreButton).transform;
        flow.fromStoreButton = HudButton("BackButton", hud, ButtonHUD.WhereTo.PreviousScene);
        // The audio button calls ToggleAudioMode and holds one child image per mode, four in all.
        flow.audioModeButton = Btn("AudioButton", hud, flow.ToggleAudioMode).transform;
        flow.audioMode1 = Img("AllOn", flow.audioModeButton).transform;
        flow.audioMode2 = Img("MusicOnly", flow.audioModeButton).transform;
        flow.audioMode3 = Img("SoundOnly", flow.audioModeButton).transform;
        flow.audioMode4 = Img("AllOff", flow.audioModeButton).transform;
        flow.coinsLabel = Label("Coins", hud);
        var currency = flow.coinsLabel.gameObject.AddComponent<CurrencyText>();
        currency.deltaPerCharacter_self = 6; currency.deltaPerCharacter_icon1 = 14; currency.deltaPerCharacter_icon10 = 60;
        Img("CoinIcon", flow.coinsLabel.transform);
        flow.tipHUD = Label("Tip", hud);
        flow.debugConsole = Label("DebugConsole", hud);

        var vip = Obj("VIPManager", root.transform).AddComponent<VIPManager>();
        var panel = UI("VIPScreen", flow.canvas.transform);
        // One panel is shared by MasterFlow and VIPManager.
        flow.vipScreen = vip.vipScreen = panel.transform;
        vip.description = Label("Description", panel.transform);
        vip.conditions = Label("Conditions", panel.transform);
        vip.dailyCoins = Label("DailyCoins", panel.transform);
        Btn("Subscribe", panel.transform, vip.VIPScreenSubscribe);
        // Close hides the screen through VIPScreenShow(false).
        Btn("Close", panel.transform, () => vip.VIPScreenShow(false));
        // The panel starts inactive.
        panel.SetActive(false);

        var popUps = Obj("PopUpManager", root.transform).AddComponent<PopUpManager>();
        popUps.popUpAnchor = UI("PopUps", flow.canvas.transform);
        popUps.popUp_winOnline = UI("WinPopUp", popUps.popUpAnchor.transform);
        popUps.amountText_winOnline = Label("Amount", popUps.popUp_winOnline.transform);
        Btn("Next", popUps.popUp_winOnline.transform, popUps.Win_NextLevel);
        Btn("WatchVideo", popUps.popUp_winOnline.transform, popUps.Win_WatchVideo);
        popUps.popUp_winOffline = UI("WinPopUpOffline", popUps.popUpAnchor.transform);
        popUps.amountText_winOffline = Label("Amount", popUps.popUp_winOffline.transform);
        popUps.popUp_loseOnline = UI("LosePopUp", popUps.popUpAnchor.transform);
        Btn("WatchVideo", popUps.popUp_loseOnline.transform, popUps.Lose_WatchVideo);
        Btn("Restart", popUps.popUp_loseOnline.transform, popUps.Lose_Restart);
        popUps.popUp_loseOffline = UI("LosePopUpOffline", popUps.popUpAnchor.transform);
        // Every pop-up under the anchor is deactivated, then the anchor itself, so all start
        // hidden. The two offline pop-ups get no buttons here.
        foreach (Transform popUp in popUps.popUpAnchor.transform) popUp.gameObject.SetActive(false);
        popUps.popUpAnchor.SetActive(false);

        Obj("AdsManager", root.transform).AddComponent<AdsManager>();
        Obj("AnalyticsManager", root.transform).AddComponent<AnalyticsManager>();
        // Takes the manifest assigned above, so it is already set.
        Obj("IAPManager", root.transform).AddComponent<IAPManager>().unlockablesManifest = unlockables;
        Obj("InternetChecker", root.transform).AddComponent<InternetChecker>();
    }

    /// <summary>
    /// Btn is called without a listener; On then wires ButtonHUD.OnClick once that component
    /// exists. Each HUD button uses the circle transition.
    /// </summary>
    static Transform HudButton(string name, Transform parent, ButtonHUD.WhereTo whereTo)
    {
        var go = Btn(name, parent);
        go.AddComponent<Animator>();
        var button = go.AddComponent<ButtonHUD>();
        button.whatHappens = whereTo;
        button.transition = MasterFlow.SceneTransition.Circle;
        On(go, button.OnClick);
        return go.transform;
    }

    /// <summary>
    /// Builds two colours, three characters, two coin packs and the subscription.
    /// </summary>
    static UnlockablesManifest Unlockables()
    {
        var m = ScriptableObject.CreateInstance<UnlockablesManifest>();
        m.colors.Add(new UnlockableColor { title = "Ocean", color = new Color(0.2f, 0.6f, 1f), videoPrice = -1, sku = "color_ocean" });
        m.colors.Add(new UnlockableColor { title = "Lava", color = new Color(1f, 0.4f, 0.1f), videoPrice = 2, sku = "color_lava" });
        m.characters.Add(new UnlockableCharacter { title = "Blob", prefab = Character("Blob"), price = 0 });
        m.characters.Add(new UnlockableCharacter { title = "Cat", prefab = Character("Cat"), price = 150 });
        m.characters.Add(new UnlockableCharacter { title = "King", prefab = Character("King"), price = -1 });
        m.coinPacks.Add(new CoinPack { title = "Bag of coins", coinGain = 500, sku = "coins_bag" });
        m.coinPacks.Add(new CoinPack { title = "Chest of coins", coinGain = 2000, sku = "coins_chest" });
        m.vip = new Subscription
        {
            title = "VIP", dailyCoinGains = 1000, sku = "vip_weekly", defaultEuroPrice = 4.99f,
            productDesciption1 = "No ads, the King and daily coins for", productDesciption2 = "a week.",
            legalConditions = "Renews every week until cancelled in the store."
        };
        return m;
    }

    // a character prefab: its root, and the AvatarCharacter rig as child 0
    static GameObject Character(string name)
    {
        // The root is made without Obj. The rig is its first child, which makes it child 0.
        var root = new GameObject(name);
        var rig = Obj("Rig", root.transform);
        var avatar = Blank(rig.AddComponent<AvatarCharacter>());
        avatar.animator = rig.AddComponent<Animator>();
        avatar.face = Obj("Face", rig.transform, 0, 0.3f).AddComponent<SpriteRenderer>();
        avatar.leftArm = Obj("LeftArm", rig.transform, -0.2f, 0).AddComponent<SpriteRenderer>();
        avatar.rightArm = Obj("RightArm", rig.transform, 0.2f, 0).AddComponent<SpriteRenderer>();
        // Each joint is the transform of the renderer built just above it.
        avatar.headJoint = avatar.face.transform;
        avatar.leftArmJoint = avatar.leftArm.transform;
        avatar.rightArmJoint = avatar.rightArm.transform;
        // Returned through MakeAsset, as the other prefabs are.
        return Engine.MakeAsset(root);
    }

    static LevelManifest Levels()
    {
        var m = ScriptableObject.CreateInstance<LevelManifest>();
        m.worldThemes.Add(Theme("Forest", 0, new Color(0.3f, 0.7f, 0.3f)));
        m.worldThemes.Add(Theme("Desert", 1, new Color(0.9f, 0.7f, 0.3f)));
        // Forest has two groups, [Forest_1_1, Forest_1_2] and [Forest_2_1], giving totalLevelCount
        // 3; desert has one group of one level.
        m.allWorlds.Add(World("forest", 0, 0, new[] { "Forest_1_1", "Forest_1_2" }, new[] { "Forest_2_1" }));
        m.allWorlds.Add(World("desert", 2, 200, new[] { "Desert_1_1" }));
        // 3 is Forest_1_1's build index in Register.
        m.minIndex = 3;
        // The flag is set, then Validate runs OnValidate, the same pattern as in Geometry and
        // Combine.
        m.rebakeManifest = true;
        Validate(m);
        return m;
    }

    /// <summary>
    /// colorA, colorB and colorC are the world colour scaled by 0.8, 0.6 and 0.4. Each sprite and
    /// texture is named after the world.
    /// </summary>
    static WorldTheme Theme(string name, int order, Color color) => new WorldTheme
    {
        worldName = name, mapOrder = order, worldColor = color, worldBannerSprite = new Sprite { name = name },
        colorA = color * 0.8f, colorB = color * 0.6f, colorC = color * 0.4f,
        textureA = new Texture2D { name = name + "A" }, textureB = new Texture2D { name = name + "B" }, textureC = new Texture2D { name = name + "C" }
    };

    /// <summary>
    /// totalLevelCount is the sum of the group lengths, and each scene name becomes one Level in
    /// its group.
    /// </summary>
    static LevelWorld World(string codeName, int videos, int coins, params string[][] groups) => new LevelWorld
    {
        codeName = codeName, price_videoCount = videos, price_coins = coins, totalLevelCount = groups.Sum(g => g.Length),
        groups = groups.Select(g => new LevelGroup { levels = g.Select(scene => new Level { sceneName = scene }).ToList() }).ToList()
    };

    static void Map()
    {
        MainCamera(5);
        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        // Reads levels, which Master sets.
        var map = new GameObject("Map").AddComponent<Map>();
        map.levelManifest = levels;
        map.dragPanel = Img("DragPanel", canvas.transform);

        var world = UI("World", map.dragPanel.transform);
        Img("Shadow", world.transform);
        // A single world button is built, with a single level button under it; each is added to
        // its list at the end.
        var button = Btn("WorldButton", world.transform);
        var mapWorld = button.AddComponent<MapButtonWorld>();
        button.AddComponent<Animator>();
        On(button, mapWorld.Expand);
        // The background is the Image that Btn put on the button.
        mapWorld.backgroundImage = button.GetComponent<Image>();
        mapWorld.decorImage = Img("Banner", button.transform);
        mapWorld.lockIconImage = Img("Lock", button.transform);
        mapWorld.titleText = Label("Title", button.transform);
        mapWorld.progressText = Label("Progress", button.transform);
        // The unlock buttons' Image components are stored, and their listeners call the world's
        // unlock methods.
        var video = Btn("WatchVideo", button.transform, mapWorld.UnlockWatchVideo);
        mapWorld.watchVideoButton = video.GetComponent<Image>();
        mapWorld.watchVideoPrice = Label("Price", video.transform);
        var coins = Btn("PayCoins", button.transform, mapWorld.UnlockPayCoins);
        mapWorld.payCoinsButton = coins.GetComponent<Image>();
        mapWorld.payCoinsPrice = Label("Price", coins.transform);
        mapWorld.payCoinsIconA = Img("CoinIcon", coins.transform);
        mapWorld.payCoinsIconB = Img("NoCoinIcon", coins.transform);

        var level = Btn("levelButton", button.transform);
        level.AddComponent<Animator>();
        // Blank fills the level button's empty art fields before its text and lock icon are set.
        var mapLevel = Blank(level.AddComponent<MapButtonLevel>());
        On(level, mapLevel.OnClick);
        mapLevel.groupIndexText = Label("Number", level.transform);
        mapLevel.lockIcon = Img("Lock", level.transform);
        mapWorld.levelButtons.Add(mapLevel);
        map.worldButtons.Add(mapWorld);
    }

    static void Store()
    {
        MainCamera(5);
        // a camera-space canvas 405 units wide, filling the camera's view
        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        // The scale is 10 × aspect / 405. MainCamera(5) gives a view 10 units high and 10·w/h
        // wide, so 405 canvas units fill the width. For 1080×1920 that is 10 × 0.5625 / 405 ≈
        // 0.0139, and 405 units make 5.625 world units. The 10 follows from the 5 above, so the
        // two must change together.
        canvas.transform.localScale = Vector3.one * (10f * Screen.width / Screen.height / 405f);

        var store = new GameObject("Store").AddComponent<Store>();
        store.background = UI("Background", canvas.transform).AddComponent<RawImage>();
        store.content = (RectTransform)UI("Content", canvas.transform).transform;
        // The content is 1400 units tall against the slider's 600.
        store.content.sizeDelta = new Vector2(405, 1400);
        store.slider = (RectTransform)UI("Slider", canvas.transform).transform;
        store.slider.sizeDelta = new Vector2(405, 600);
        store.downButton = Btn("DownButton", canvas.transform, store.ScrollToBottom).transform;
        store.bottomGradient = Img("BottomGradient", canvas.transform);
        store.topGradient = Img("TopGradient", canvas.transform);

        var content = (RectTransform)UI("CharacterContent", store.content).transform;
        var characters = UI("Characters", content).AddComponent<StoreCharacters>();
        // The characters sit 160 units left of their content's origin.
        characters.transform.localPosition = new Vector3(-160, 0, 0);
        characters.unlockables = unlockables;
        characters.incognitoPrefab = Engine.MakeAsset(new GameObject("Incognito", typeof(SpriteRenderer)));
        characters.contentRectTransform = content;
        characters.slider = (RectTransform)UI("CharacterSlider", store.content).transform;
        characters.arrowLeft = Btn("Left", store.content, characters.ClickLeft).GetComponent<Image>();
        characters.arrowRight = Btn("Right", store.content, characters.ClickRight).GetComponent<Image>();
        Btn("Select", store.content, characters.SelectCharacter);
        characters.priceText = Label("Price", store.content);
        characters.nameText = Label("Name", store.content);
        characters.currencyImage = Img("PriceCoin", store.content);

        var packs = new GameObject("CoinPacks").AddComponent<StoreCoinPacks>();
        var list = UI("Packs", store.content);
        // Builds one button per coin pack in the manifest, two here, named Pack0 and Pack1. Titles
        // and tags are added in the same order, so index i of each list belongs to pack i.
        for (int i = 0; i < unlockables.coinPacks.Count; i++)
        {
            var pack = Btn("Pack" + i, list.transform);
            // pack is declared inside the loop, so each lambda captures its own button.
            On(pack, () => packs.OnButtonClick(pack.transform));
            packs.packTitles.Add(Label("Title", pack.transform));
            var tag = pack.AddComponent<StoreTag>();
            tag.priceText = Label("Price", pack.transform);
            packs.tags.Add(tag);
            // Each IAPButton is given the Button that Btn made on the same object.
            pack.AddComponent<IAPButton>().button = pack.GetComponent<Button>();
        }

        var link = Btn("PrivacyLink", store.content).AddComponent<ButtonLink>();
        link.link = "https://example.com/privacy";
        On(link.gameObject, link.OnClick);
    }
}
