/*
 * Plays the game's jobs end to end. Each test starts the Host as a separate process on its own
 * save file through Play, feeds it commands and checks the printed text: scene loads as "== scene
 * N: path", show lines as "name: active "text"", and prefs dumps as "key = value". After cuts the
 * output at the nth echo of a command, which ties a check to what followed that step.
 */
using System.IO;
using Xunit;
using static Play;

// One test a job of shared/JOBS.md, played through the host as a player would.
public class JobTests
{
    /// <summary>
    /// This is the win pop-up's Next, which in the checkpoint test leads to scene 5 and then to the
    /// map.
    /// </summary>
    const string Next = "click WinPopUp/Next";

    [Fact]
    public void Start_LoadsTheSave_WipesAnOlderSaveVersion_AndGoesToTheMap()
    {
        // Unlike the files from Play.Save, this one lacks the beta_v1.0b key. The run expects
        // coins = 0 where the file holds 77, so such a save is wiped on start.
        var save = Path.GetTempFileName();
        File.WriteAllText(save, "coins\ti\t77\n");
        string output = RunOn(save, "wait 0.5", "prefs");
        Assert.Contains("== scene 1: Assets/Scenes/Map.unity", output);
        Assert.Contains("IAP -- OnInitialized: PASS", output);
        Assert.Contains("APPLOVIN -- sdk initialized", output);
        Assert.Contains("FIREBASE -- app_open", output);
        Assert.Contains("coins = 0\n", output);
        Assert.Contains("characters = Blob\n", output);
        Assert.Contains("waterColors = 3399FF\n", output);
    }

    [Fact]
    public void Map_ShowsTheWorlds_IgnoresALockedLevel_AndOpensAnOpenOne()
    {
        // Forest's level button 1 shows its lock, and clicking it must not load scene 5, the scene
        // reached after Next in the checkpoint test. Button 0 then opens scene 3.
        string output = Run("show worldButton_Forest/Title", "show worldButton_Forest/Progress", "show worldButton_Desert/Progress",
            "show worldButton_Desert/PayCoins/Price", "show worldButton_Forest/levelButton_1/Lock",
            "click worldButton_Forest/levelButton_1", "wait 1", OpenFirstLevel, "wait 1");
        Assert.Contains("worldButton_Forest/Title: active \"Forest\"", output);
        Assert.Contains("worldButton_Forest/Progress: active \"0/2\"", output);
        Assert.Contains("worldButton_Desert/Progress: active \"0/1\"", output);
        Assert.Contains("PayCoins/Price: active \"200\"", output);
        Assert.Contains("levelButton_1/Lock: active", output);
        Assert.DoesNotContain("== scene 5", output);
        Assert.Contains("== scene 3: Assets/Scenes/Levels/Forest_1_1.unity", output.After(OpenFirstLevel));
    }

    [Fact]
    public void Play_ALoopInTheZoneFloatsTheBoxAndLoadsTheNextStage()
    {
        // WinLoop draws a rectangle from x -1.2 to 1.2 and y 0.6 to 1.6. The 5 seconds after it
        // give the box time to float and scene 4 time to load.
        string output = Run(OpenFirstLevel, "wait 1.5", "show Tip", WinLoop, "wait 5");
        Assert.Contains("Tip: active \"TIP:\\nDraw a loop", output);
        Assert.Contains("== scene 4: Assets/Scenes/Levels/Forest_1_2.unity", output.After(WinLoop));
    }

    [Fact]
    public void Lose_ReloadsTheFirstStage_PastItOpensThePopUp_AndRestartGoesBack()
    {
        // Flood in stage one reloads scene 3. After a win, Flood in stage two opens LosePopUp
        // instead, and Restart returns to scene 3. Scene 3 thus loads three times (on opening, on
        // the reload and on restart), and scene 4 loads once.
        string output = Run(OpenFirstLevel, "wait 1.5", Flood, "wait 6", WinLoop, "wait 5", Flood, "wait 6",
            "show LosePopUp", "click LosePopUp/Restart", "wait 1");
        Assert.Contains("== scene 3", output.After(Flood));
        Assert.Contains("LosePopUp: active", output);
        Assert.Contains("== scene 3", output.After("click LosePopUp/Restart"));
        Assert.Equal(3, output.Count("== scene 3"));
        Assert.Equal(1, output.Count("== scene 4"));
    }

    [Fact]
    public void Checkpoint_AddsTheCoins_MarksTheGroup_AndLoadsTheNextGroupThenTheMap()
    {
        // Two wins bring the pop-up with +5, and Next loads scene 5. Its single win shows +15, and
        // Next returns to the map, so coins total 5 + 15 = 20.
        string output = Run(OpenFirstLevel, "wait 1.5", WinLoop, "wait 5", WinLoop, "wait 5", "show WinPopUp/Amount", Next, "wait 1.5",
            WinLoop, "wait 5", "show WinPopUp/Amount", Next, "wait 1.5", "prefs");
        Assert.Contains("Amount: active \"+5\"", output);
        Assert.Contains("== scene 5", output.After(Next));
        Assert.Contains("Amount: active \"+15\"", output.After(Next));
        Assert.Contains("== scene 1: Assets/Scenes/Map.unity", output.After(Next, 2));
        Assert.Contains("coins = 20\n", output);
        Assert.Contains("levelsCompleted = 1_0_2_\n", output);
        Assert.Contains("mapWorldSelected = 1\n", output);

        // A save with mapWorldMaxUnlocked 1 opens Desert's level 0 at once. One win there shows
        // +25, and Next returns to the map.
        string last = RunOn(Save(("mapWorldMaxUnlocked", 1)), "click worldButton_Desert/levelButton_0", "wait 1.5", WinLoop, "wait 5",
            "show WinPopUp/Amount", Next, "wait 1.5", "prefs");
        Assert.Contains("Amount: active \"+25\"", last);
        Assert.Contains("== scene 1: Assets/Scenes/Map.unity", last.After(Next));
        Assert.Contains("levelsCompleted = 3_\n", last);
    }

    [Fact]
    public void RewardedVideos_ContinueAfterALoss_DoubleTheCoins_AndUnlockAWorld()
    {
        // The lose video resumes at scene 4 rather than at the first stage. The win video goes on
        // to scene 5 with the 5 coins doubled to 10. Waits follow each video because AppLovin
        // sends its displayed and hidden events on later frames. Two Desert videos then unlock the
        // world.
        string output = Run(OpenFirstLevel, "wait 1.5", WinLoop, "wait 5", Flood, "wait 6", "click LosePopUp/WatchVideo", "wait 1",
            WinLoop, "wait 5", "click WinPopUp/WatchVideo", "wait 1.5", "click MapButton", "wait 1.5",
            "click worldButton_Desert/WatchVideo", "wait 0.5", "click worldButton_Desert/WatchVideo", "wait 0.5", "prefs");
        Assert.Contains("== scene 4", output.After("click LosePopUp/WatchVideo"));
        Assert.Contains("== scene 5", output.After("click WinPopUp/WatchVideo"));
        Assert.Contains("coins = 10\n", output);
        Assert.Contains("videoButton_desert = 2\n", output);
        Assert.Contains("mapWorldMaxUnlocked = 1\n", output);
    }

    [Fact]
    public void UnlockAWorldWithCoins_OrGoToTheStoreWithTooFew()
    {
        // With 250 coins the 200 price is paid, leaving 50, and the world's first level button
        // shows.
        string rich = RunOn(Save(("coins", 250)), "click worldButton_Desert/PayCoins", "wait 0.5", "show worldButton_Desert/levelButton_0/Number", "prefs");
        Assert.Contains("coins = 50\n", rich);
        Assert.Contains("mapWorldMaxUnlocked = 1\n", rich);
        Assert.Contains("levelButton_0/Number: active \"1\"", rich);

        // With 100 coins, under the price, the click opens the store and the world stays locked.
        string poor = RunOn(Save(("coins", 100)), "click worldButton_Desert/PayCoins", "wait 1", "prefs");
        Assert.Contains("== scene 2: Assets/Scenes/Store.unity", poor);
        Assert.Contains("mapWorldMaxUnlocked = 0\n", poor);
    }

    [Fact]
    public void StoreCharacters_ScrollShowPricesBuyEquip_AndTheLevelUsesTheCharacter()
    {
        // Blob starts selected, and Right moves to Cat at 150. The first Select buys Cat (SELECT),
        // the second equips it (SELECTED), and the next character is VIP ONLY. The level then
        // spawns Cat(Clone), and coins fall from 200 by 150 to 50.
        string output = RunOn(Save(("coins", 200)), "click StoreButton", "wait 1", "show Name", "show Content/Price",
            "click Right", "wait 1", "show Name", "show Content/Price", "click Select", "wait 0.1", "show Content/Price",
            "click Select", "wait 0.1", "show Content/Price", "click Right", "wait 1", "show Content/Price",
            "click BackButton", "wait 1.5", OpenFirstLevel, "wait 1.5", "show Cat(Clone)", "prefs");
        Assert.Contains("Name: active \"Blob\"", output);
        Assert.Contains("Price: active \"SELECTED\"", output.After("show Content/Price"));
        Assert.Contains("Name: active \"Cat\"", output.After("click Right"));
        Assert.Contains("Price: active \"150\"", output.After("show Content/Price", 2));
        Assert.Contains("Price: active \"SELECT\"", output.After("show Content/Price", 3));
        Assert.Contains("Price: active \"SELECTED\"", output.After("show Content/Price", 4));
        Assert.Contains("Price: active \"VIP ONLY\"", output.After("show Content/Price", 5));
        Assert.Contains("Cat(Clone): active", output);
        Assert.Contains("characters = Blob_Cat_\n", output);
        Assert.Contains("coins = 50\n", output);

        // A fresh save has no coins, so Cat shows LOCKED and Select buys nothing.
        string poor = Run("click StoreButton", "wait 1", "click Right", "wait 1", "show Content/Price", "click Select", "prefs");
        Assert.Contains("Price: active \"LOCKED\"", poor);
        Assert.Contains("characters = Blob\n", poor);
    }

    [Fact]
    public void StoreCoinPacks_ShowTitlesAndStorePrices_AndTheStoreAnswersUnpaid()
    {
        // Pack prices show --, and buying a pack fails, so coins stay at 0.
        string output = Run("click StoreButton", "wait 1", "show Pack0/Title", "show Pack1/Title", "show Pack0/Price", "click Packs/Pack0", "wait 0.5", "prefs");
        Assert.Contains("Pack0/Title: active \"Bag of coins\\n500\"", output);
        Assert.Contains("Pack1/Title: active \"Chest of coins\\n2000\"", output);
        Assert.Contains("Pack0/Price: active \"--\"", output);
        Assert.Contains("Purchase Failed: coins_bag", output);
        Assert.Contains("coins = 0\n", output);
    }

    [Fact]
    public void Vip_OpensForAPlayerWhoIsNot_SubscribeTriesTheStore_CloseHidesIt()
    {
        // The VIP screen opens on its own within 0.2 seconds on a non-VIP save. The failed
        // subscription leaves vip at 0, and Close hides the screen, which the second show
        // confirms.
        string output = Run("wait 0.2", "show VIPScreen", "show VIPScreen/Description", "show VIPScreen/Conditions", "show VIPScreen/DailyCoins",
            "click VIPScreen/Subscribe", "wait 0.5", "click VIPScreen/Close", "show VIPScreen", "prefs");
        Assert.Contains("VIPScreen: active", output);
        Assert.Contains("Description: active \"No ads, the King and daily coins for 4.99€ a week.\"", output);
        Assert.Contains("Conditions: active \"Renews every week until cancelled in the store.\"", output);
        Assert.Contains("DailyCoins: active \"1000\\ndaily\"", output);
        Assert.Contains("Purchase Failed: vip_weekly", output);
        Assert.Contains("VIPScreen: inactive", output.After("show VIPScreen", 2));
        Assert.Contains("vip = 0\n", output);

        Assert.Contains("VIPScreen: inactive", RunOn(Save(("vip", 1)), "wait 0.2", "show VIPScreen"));
    }

    [Fact]
    public void Hud_CountsCoins_NotifiesTheStore_CyclesAudio_AndItsButtonsGoWhereTheySay()
    {
        // On a 200-coin save, one audio click shows SoundOnly and four show AllOn. The store hides
        // MapButton, and the first level shows 1/2. Paying 200 for Desert leaves the label at 000.
        string output = RunOn(Save(("coins", 200)), "wait 2", "show Coins", "show StoreButton/Notification", "show DebugConsole",
            "click AudioButton", "show AudioButton/SoundOnly", "click AudioButton", "click AudioButton", "click AudioButton", "show AudioButton/AllOn",
            "click StoreButton", "wait 1", "show MapButton", "click BackButton", "wait 1.5",
            OpenFirstLevel, "wait 1.5", "show ProgressText", "click MapButton", "wait 1.5",
            "click worldButton_Desert/PayCoins", "wait 2", "show Coins");
        Assert.Contains("Coins: active \"200\"", output);
        Assert.Contains("Notification: active", output);
        Assert.Contains("DebugConsole: active \"\\nMap\"", output);
        Assert.Contains("SoundOnly: active", output);
        Assert.Contains("AllOn: active", output);
        Assert.Contains("== scene 2", output.After("click StoreButton"));
        Assert.Contains("MapButton: inactive", output);
        Assert.Contains("== scene 1", output.After("click BackButton"));
        Assert.Contains("ProgressText: active \"1/2\"", output);
        Assert.Contains("== scene 1", output.After("click MapButton"));
        Assert.Contains("Coins: active \"000\"", output.After("click worldButton_Desert/PayCoins"));
    }

    [Fact]
    public void Analytics_LogAppOpensLevelsAndTimePlayed()
    {
        string save = Save();
        // The first run on a fresh save logs install and launch events, and waiting 125 seconds on
        // the map after a win logs two spent minutes. A second run on the same save logs back_1.
        string first = RunOn(save, OpenFirstLevel, "wait 1.5", WinLoop, "wait 5", "click MapButton", "wait 125");
        Assert.Contains("FACEBOOK -- installs", first);
        Assert.Contains("FIREBASE -- app_open", first);
        Assert.Contains("APPSFLYER -- app launch", first);
        Assert.Contains("FACEBOOK -- level_completed_1", first);
        Assert.Contains("FIREBASE -- level_end {level_end=1}", first);
        Assert.Contains("APPSFLYER -- spent_minutes_2", first);
        Assert.Contains("FACEBOOK -- back_1", RunOn(save, "wait 0.5"));
    }

    [Fact]
    public void Ads_TheBannerShowsInLevelsAndHidesInMenus_NotForAVipPlayer()
    {
        // The banner shows on entering a level and hides back on the map. A VIP save prints no
        // AppLovin line at all, not even the SDK start.
        string output = Run(OpenFirstLevel, "wait 1.5", "click MapButton", "wait 1.5");
        Assert.Contains("APPLOVIN -- banner shown", output.After(OpenFirstLevel));
        Assert.Contains("APPLOVIN -- banner hidden", output.After("click MapButton"));

        string vip = RunOn(Save(("vip", 1)), OpenFirstLevel, "wait 1.5");
        Assert.DoesNotContain("APPLOVIN", vip);
    }

    [Fact]
    public void Save_KeepsProgressAndSettingsBetweenRuns()
    {
        string save = Save();
        // The first run wins two stages, goes on, returns to the map and clicks audio once. The
        // second run on that save must show 1/2 progress, SoundOnly, 5 coins and two app opens.
        RunOn(save, OpenFirstLevel, "wait 1.5", WinLoop, "wait 5", WinLoop, "wait 5", Next, "wait 1.5", "click MapButton", "wait 1.5", "click AudioButton");
        string output = RunOn(save, "wait 0.5", "show worldButton_Forest/Progress", "show AudioButton/SoundOnly", "show Coins", "prefs");
        Assert.Contains("worldButton_Forest/Progress: active \"1/2\"", output);
        Assert.Contains("SoundOnly: active", output);
        Assert.Contains("levelsCompleted = 1_0_\n", output);
        Assert.Contains("coins = 5\n", output);
        Assert.Contains("audioMode = 1\n", output);
        Assert.Contains("openedAppSum = 2\n", output);
    }

    [Fact]
    public void Links_OpenTheirUrl()
    {
        // Clicking the store's privacy link must print the URL it opens.
        Assert.Contains("OPEN URL https://example.com/privacy", Run("click StoreButton", "wait 1", "click PrivacyLink"));
    }
}
