/*
 * Tests pin down the game's coin, save, map, reward, purchase, analytics, transition, audio and ad
 * rules by calling the static PlayerData, AdsManager, IAPManager, AnalyticsManager and MasterFlow
 * members inside one booted engine. That engine is shared through the "engine" collection, so
 * values a test leaves in PlayerData or on a singleton carry into later tests. Most tests begin
 * with PlayerData.ClearAll followed by LoadData to start from an empty save, and several put
 * global switches such as culture, connection status, VIP flag and unlocked worlds back
 * afterwards. Game.Menu, Engine.Run and Engine.Frame advance scenes and frames, and Game.Output
 * captures printed text for the log assertions.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The rules, branches and error paths the jobs rest on, in the shared booted game.
[Collection("engine")]
public class RuleTests
{
    [Fact]
    public void PlayerData_GainCoinsGrowsByGroup_AndPaysLessForARepeat()
    {
        // With max group 0, the expected coins show the steps: 10 per group up to group 24
        // (5+24×10=245), 15 per group from 25 to 67 (245+15=260, 260+42×15=890), then 20 at group
        // 68 (910).
        PlayerData.SetMaxGroup(0);
        Assert.Equal(new[] { 5, 15, 245, 260, 890, 910 }, new[] { 0, 1, 24, 25, 67, 68 }.Select(PlayerData.GainCoins));
        // Group 30 equals the max group and still pays the full 260+5×15=335, while group 1, below
        // it, drops from 15 to 12.
        PlayerData.SetMaxGroup(30);
        Assert.Equal(12, PlayerData.GainCoins(1));
        Assert.Equal(335, PlayerData.GainCoins(30));
    }

    [Fact]
    public void PlayerData_CoinsPerWatchedVideoFollowTheWorldsUnlocked()
    {
        int Coins(int worlds) { PlayerData.SetMapWorldMaxUnlocked(worlds); return PlayerData.CoinsPerWatchedVideo(); }
        // Expected rates are 100 coins at 0 worlds, 200 at 3, 400 at 5 and 1000 at 50.
        Assert.Equal(new[] { 100, 200, 400, 1000 }, new[] { 0, 3, 5, 50 }.Select(Coins));
        // Puts the world count back to zero so the video rate seen by later tests is the base 100.
        PlayerData.SetMapWorldMaxUnlocked(0);
    }

    [Fact]
    public void PlayerData_LoadWipesAnOlderSaveVersion_AndKeepsCompletedLevels()
    {
        PlayerData.ClearAll();
        // A raw coins value written without going through PlayerData's setters is gone after
        // LoadData, which reads as zero coins.
        PlayerData.SetInt("coins", 77);
        PlayerData.LoadData();
        Assert.Equal(0, PlayerData.GetPlayerCoins());

        PlayerData.SetPlayerCoins(30);
        // Adding the same level twice must store it once, as the single "2_" entry in the saved
        // string shows.
        PlayerData.AllLevelsCompletedAdd(2);
        PlayerData.AllLevelsCompletedAdd(2);
        PlayerData.LoadData();
        Assert.Equal(30, PlayerData.GetPlayerCoins());
        Assert.True(PlayerData.AllLevelsCompletedContains(2));
        Assert.Equal("2_", PlayerData.GetString("levelsCompleted"));

        var culture = CultureInfo.CurrentCulture;
        // A day-first culture with dot separators checks that the saved VIP collect date reads
        // back correctly when the day and month order differ from the invariant culture.
        var dayFirst = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        dayFirst.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
        dayFirst.DateTimeFormat.DateSeparator = ".";
        CultureInfo.CurrentCulture = dayFirst;
        try
        {
            PlayerData.SetVIPCollectDate();
            PlayerData.LoadData();
            // Right after collecting, the remaining time must lie within one minute of a full 24
            // hours; a misparsed date would land outside that range.
            Assert.InRange(PlayerData.GetVipCollectTimeInSeconds_Remaining24H(), 24 * 3600 - 60, 24 * 3600);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Start_AMasterSceneLoadedAgainKeepsThePersistentMasterFlowAndItsAudio()
    {
        Game.Menu(MasterFlow.MenuScene.Map);
        var master = MasterFlow.instance;
        // Reloading scene 0 must not replace the existing MasterFlow; the same instance, its 15
        // effect sources and the theme music all stay on that one GameObject.
        SceneManager.LoadScene(0);
        Engine.Run(0.5f);
        Assert.Same(master, MasterFlow.instance);
        Assert.True(VIPManager.instance != null);
        Assert.Equal(15, MasterFlow.audioSources.Count);
        Assert.All(MasterFlow.audioSources.Append(MasterFlow.themeMusic), s => Assert.Same(master.gameObject, s.gameObject));
        // Returns to the map so later tests start from scene 1.
        Game.Menu(MasterFlow.MenuScene.Map);
    }

    [Fact]
    public void MapLevelButtons_LockUntilThePreviousGroupsFirstLevelIsCompleted_AndExpandRelaysTheWorlds()
    {
        PlayerData.ClearAll();
        PlayerData.LoadData();
        Game.Menu(MasterFlow.MenuScene.Map);
        var buttons = Object.FindObjectsOfType<MapButtonLevel>();
        var first = buttons.Single(b => b.levelIndex == 0);
        var second = buttons.Single(b => b.levelIndex == 2);
        Assert.False(first.locked);
        Assert.True(second.locked);
        // Clicking a locked button must leave the map open: after a second the active scene is
        // still 1.
        second.OnClick();
        Engine.Run(1);
        Assert.Equal(1, Game.Scene);

        PlayerData.AllLevelsCompletedAdd(0);
        // Once level 0 is completed, setting up the button again unlocks it and shows the
        // uncompleted sprite.
        second.SetupButton(1);
        Assert.False(second.locked);
        Assert.Equal(second.levelButtonSpriteUncompleted, second.GetComponent<UnityEngine.UI.Image>().sprite);

        // Sorting by name puts the desert world first and the forest world second.
        var worlds = Object.FindObjectsOfType<MapButtonWorld>().OrderBy(w => w.name).ToArray();
        var (desert, forest) = (worlds[0], worlds[1]);
        // One frame lets the world buttons apply their colours, sprites and lock icons before the
        // checks.
        Engine.Frame();
        Assert.Equal(MasterFlow.allSkins[0].colors[0], forest.backgroundImage.color);
        Assert.Equal("Forest", forest.decorImage.sprite.name);
        Assert.False(forest.lockIconImage.enabled);
        Assert.True(desert.lockIconImage.enabled);
        float expanded = desert.targetParentAnchoredPosition.y;
        // The first Expand on forest collapses it and moves desert's target to -270. The second
        // Expand restores the earlier y, and Expand on the locked desert leaves it collapsed.
        forest.Expand();
        Assert.False(forest.expanded);
        Assert.Equal(-270, desert.targetParentAnchoredPosition.y);
        forest.Expand();
        Assert.True(forest.expanded);
        Assert.Equal(expanded, desert.targetParentAnchoredPosition.y);
        desert.Expand();
        Assert.False(desert.expanded);
    }

    [Fact]
    public void RewardPlayer_FreeCoins_AColourAfterItsCount_AndAWorldAfterItsCountOnce()
    {
        PlayerData.ClearAll();
        PlayerData.LoadData();
        Game.Menu(MasterFlow.MenuScene.Map);
        AdsManager.RewardPlayer("freeMoney");
        // On a fresh save with no worlds unlocked, one free-money reward pays the base 100 coins.
        Assert.Equal(100, PlayerData.GetPlayerCoins());

        // The colour is granted only on its second rewarded view.
        AdsManager.RewardPlayer("FF661A");
        Assert.DoesNotContain("FF661A", PlayerData.GetAllWaterColors());
        AdsManager.RewardPlayer("FF661A");
        Assert.Contains("FF661A", PlayerData.GetAllWaterColors());

        // The desert world unlocks on its second view and also becomes the selected world. After
        // that, another desert reward leaves its count at 2, and a forest reward records no view.
        AdsManager.RewardPlayer("desert");
        Assert.Equal(0, PlayerData.GetMapWorldMaxUnlocked());
        AdsManager.RewardPlayer("desert");
        Assert.Equal(1, PlayerData.GetMapWorldMaxUnlocked());
        Assert.Equal(1, PlayerData.GetMapWorldSelected());
        AdsManager.RewardPlayer("desert");
        AdsManager.RewardPlayer("forest");
        Assert.Equal(2, PlayerData.GetViewCount("desert"));
        Assert.Equal(0, PlayerData.GetViewCount("forest"));
    }

    [Fact]
    public void Iap_PricesFromTheStore_ABuyRefused_AndACompletedPurchaseOfEachKind()
    {
        PlayerData.ClearAll();
        PlayerData.LoadData();
        Game.Menu(MasterFlow.MenuScene.Map);
        // These checks pin the price strings for a listed item and for an unknown item, and the
        // logged failure when a buy is refused.
        Assert.Equal("--", IAPManager.CheckItemPrice("coins_bag"));
        Assert.Equal("0.0", IAPManager.CheckItemPrice("no_such_sku"));
        Assert.False(IAPManager.HasPurchasdPreviously("vip_weekly"));
        Assert.Contains("Purchase Failed: coins_chest", Game.Output(() => Assert.False(IAPManager.TryBuyItem("coins_chest"))));

        // Reflection reads the private static store controller so that ProcessPurchase can be fed
        // real products directly, without going through TryBuyItem.
        var store = (IStoreController)typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        void Buy(string sku) => Assert.Equal(PurchaseProcessingResult.Complete, IAPManager.instance.ProcessPurchase(new PurchaseEventArgs(store.products.WithID(sku))));
        Assert.Contains("inapp_orders", Game.Output(() => Buy("coins_chest")));
        Assert.Equal(2000, PlayerData.GetPlayerCoins());
        // A total spend of 1.5 makes the lava purchase log the spent_1 event alongside granting
        // the colour.
        PlayerData.SetTotalMonetSpent(1.5f);
        Assert.Contains("FACEBOOK -- spent_1 {", Game.Output(() => Buy("color_lava")));
        Assert.Contains("FF661A", PlayerData.GetAllWaterColors());
        // The VIP screen is opened first so the test can check that a weekly VIP purchase closes
        // it while setting VIP and adding the King character.
        VIPManager.MainScreenShow(true);
        Buy("vip_weekly");
        Assert.True(PlayerData.GetPlayerVIP());
        Assert.Contains("King", PlayerData.GetAllCharacters());
        Assert.False(MasterFlow.instance.vipScreen.gameObject.activeSelf);

        // While offline, the listed item shows "-" as its price and cannot be bought.
        InternetChecker.appStatus = InternetChecker.Status.Disconnected;
        try
        {
            Assert.Equal("-", IAPManager.CheckItemPrice("coins_bag"));
            Assert.False(IAPManager.TryBuyItem("coins_bag"));
        }
        finally { InternetChecker.appStatus = InternetChecker.Status.Connected; }
        // Clears VIP so later tests see ads enabled.
        PlayerData.SetPlayerVIP(false);
    }

    [Fact]
    public void Analytics_EachMilestoneIsLoggedOnce()
    {
        PlayerData.ClearAll();
        PlayerData.LoadData();
        var analytics = AnalyticsManager.instance;
        // The event must appear on the first call and be absent on the second, showing each
        // milestone is logged at most once.
        void Twice(string expected, System.Action log)
        {
            Assert.Contains("FACEBOOK -- " + expected + " {", Game.Output(log));
            Assert.DoesNotContain("FACEBOOK -- " + expected + " {", Game.Output(log));
        }

        PlayerData.SetMaxLevel(120);
        Twice("level_completed_120", AnalyticsManager.CheckLevels);
        PlayerData.SetOpenedAppSum(4);
        // Four app opens give back_3. CheckAppOpens and CheckTimers are private instance methods,
        // so they are invoked on the singleton through reflection.
        Twice("back_3", () => typeof(AnalyticsManager).GetMethod("CheckAppOpens", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analytics, null));
        PlayerData.SetTotalSecondsPlayed(130);
        // 130 seconds played count as 2 whole minutes, giving spent_minutes_2.
        Twice("spent_minutes_2", () => typeof(AnalyticsManager).GetMethod("CheckTimers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analytics, null));
        PlayerData.SetTotalMonetSpent(1.5f);
        Twice("spent_1", AnalyticsManager.HasSpentMoney_Sum);
    }

    [Fact]
    public void Transitions_EachLoadsItsScene()
    {
        var transitions = new[] { MasterFlow.SceneTransition.Hardcut, MasterFlow.SceneTransition.Circle, MasterFlow.SceneTransition.Flash,
            MasterFlow.SceneTransition.Black, MasterFlow.SceneTransition.QuickCircle, MasterFlow.SceneTransition.QuickFlash };
        Game.Menu(MasterFlow.MenuScene.Map);
        foreach (var transition in transitions)
        {
            // Alternating between Store and Map means every transition triggers a real scene
            // change. Map is scene 1 and Store is scene 2, and each transition gets 1.5 seconds to
            // finish.
            var menu = Game.Scene == 1 ? MasterFlow.MenuScene.Store : MasterFlow.MenuScene.Map;
            MasterFlow.LoadScene(menu, transition);
            Engine.Run(1.5f);
            Assert.Equal(menu == MasterFlow.MenuScene.Store ? 2 : 1, Game.Scene);
        }
    }

    [Fact]
    public void AudioModes_MuteMusicAndOrSoundEffects()
    {
        PlayerData.SetAudioMode(0);
        // Starting from mode 0, four toggles cycle through the modes 1, 2, 3 and back to 0.
        var muted = Enumerable.Range(0, 4).Select(_ =>
        {
            MasterFlow.instance.ToggleAudioMode();
            // The third value is true only when the drawing effect and every listed effect source
            // are muted together.
            return (PlayerData.GetAudioMode(), MasterFlow.themeMusic.mute, MasterFlow.drawingSFX.mute && MasterFlow.audioSources.All(s => s.mute));
        }).ToArray();
        // Mode 1 mutes only music, 2 only effects, 3 both, and 0 neither.
        Assert.Equal(new[] { (1, true, false), (2, false, true), (3, true, true), (0, false, false) }, muted);
    }

    [Fact]
    public void Ads_NoneOfflineOrForAVipPlayer()
    {
        PlayerData.SetPlayerVIP(false);
        Assert.True(AdsManager.AdsEnabled());
        InternetChecker.appStatus = InternetChecker.Status.Disconnected;
        try
        {
            Assert.False(AdsManager.RewardedIsReady());
            // While offline, no rewarded ad is ready and neither a banner nor a rewarded request
            // prints anything.
            Assert.Equal("", Game.Output(() => { AdsManager.ShowBanner(); AdsManager.ShowRewarded("freeMoney"); }));
        }
        finally { InternetChecker.appStatus = InternetChecker.Status.Connected; }
        PlayerData.SetPlayerVIP(true);
        // A VIP player gets no ads. The flag is reset afterwards so later tests are not affected.
        Assert.False(AdsManager.AdsEnabled());
        PlayerData.SetPlayerVIP(false);
    }
}
