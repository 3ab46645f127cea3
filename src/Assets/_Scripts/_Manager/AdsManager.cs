/*
 * Wraps the AppLovin SDK to show a banner and rewarded videos while the app is online and the
 * player is not VIP, and turns a closed rewarded video into a reward chosen by a code name.
 * ShowRewarded stores that code name in a static field. When the SDK later sends a hidden-rewarded
 * event to onAppLovinEventReceived, RewardPlayer reads the name back and grants coins, a level
 * continue, or progress toward a map world or color. World and color progress is counted per code
 * name until a video price is reached.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    static bool initialized = false;

    public static string rewardCodeName;



    private static void DebugLog(string message)
    {
        Debug.Log("ADS -- " + message);
    }


    void Start()
    {
        // The first instance to start claims the static slot. Later ones return without
        // initializing, so only that object registers for SDK events.
        if (instance != null)
            return;
        else
            instance = this;

        if (!PlayerData.GetPlayerVIP())
            Initialize();
    }

    public void Initialize()
    {
        initialized = true;
        if (initialized == false)
            return;

        AppLovin.InitializeSdk();
        AppLovin.LoadRewardedInterstitial();
        AppLovin.PreloadInterstitial();

        ShowBanner();

        // The SDK addresses its listener by GameObject name, which is how onAppLovinEventReceived
        // on this object gets called.
        AppLovin.SetUnityAdListener(this.gameObject.name);
    }
    public static bool AdsEnabled()
    {
        if (InternetChecker.appStatus == InternetChecker.Status.Disconnected)
            return false;
        if (PlayerData.GetPlayerVIP())
            return false;

        // Initialize is the only place that sets this flag, so VIP players, whom Start skips, get
        // no ads for the session.
        return initialized;
    }
    public static bool RewardedIsReady()
    {
        if (!AdsEnabled())
            return false;

        return AppLovin.IsIncentInterstitialReady();
    }

    public static void HideAd()
    {
        if (!AdsEnabled())
            return;
        AppLovin.HideAd();
    }
    public static void ShowBanner()
    {
        if(!AdsEnabled())
            return;

        DebugLog("TRY SHOW BANNER AD");
        AppLovin.ShowAd(-10000, -50000f);
    }
    public static void ShowRewarded(string codeName)
    {
        if (!AdsEnabled())
            return;

        // The code name is stored only when a video actually starts, so if none is ready the
        // previous name is kept.
        if (AppLovin.IsIncentInterstitialReady())
        {
            AppLovin.ShowRewardedInterstitial();
            rewardCodeName = codeName;
        }

        DebugLog("TRY SHOW REWARDED");
    }

    void onAppLovinEventReceived(string ev)
    {
         if (ev.Contains( "DISPLAYEDREWARDED" ))
        {
            DebugLog("Rewarded Video Displayed");
        }

         if (ev.Contains( "LOADEDREWARDED" ))
        {
            DebugLog("Rewarded Video Loaded");
        }

        // The reward is paid when the video closes, and a new rewarded video is requested right
        // after.
        if (ev.Contains( "HIDDENREWARDED" ))
        {
            RewardPlayer(rewardCodeName);
            AppLovin.LoadRewardedInterstitial();
        }
    }

    public static void RewardPlayer (string codeName)
    {
        DebugLog("Attempting to Reward Player");


        if (codeName == "x2Money")
        {
            PopUpManager.instance.popUp_winOnline.gameObject.SetActive(false);
            PlayerData.SetPlayerCoins(PlayerData.GetPlayerCoins() + (2 * PopUpManager.GainCoinsAmount()));
            MasterFlow.CompleteLevel();
        }
        if (codeName == "continueGame")
        {
            PopUpManager.instance.popUp_loseOnline.gameObject.SetActive(false);
            MasterFlow.LoadLevel(MasterFlow.currentLevel, MasterFlow.SceneTransition.Flash);
        }
        if (codeName == "freeMoney")
        {
            PlayerData.SetPlayerCoins(PlayerData.GetPlayerCoins() + PlayerData.CoinsPerWatchedVideo());
        }

        // MAPS logic:
        List<LevelWorld> list = MasterFlow.instance.levelManifest.allWorlds.Where(x => x.codeName == codeName).ToList();

        // A matching world raises mapCodeAim only if its index lies beyond the highest unlocked
        // index. For example, with max unlocked 2, a match at world 4 gives 4. A match at world 1
        // leaves it at 2, so the method returns below and skips the color logic.
        if (list.Any())
        {
            int mapCodeAim = PlayerData.GetMapWorldMaxUnlocked();
            for (int i = 0; i < MasterFlow.instance.levelManifest.allWorlds.Count; i++)
            {
                if (list.Last().codeName == MasterFlow.instance.levelManifest.allWorlds[i].codeName && i > mapCodeAim)
                {
                    mapCodeAim = i;
                    break;
                }
            }

            if(mapCodeAim == PlayerData.GetMapWorldMaxUnlocked())
            {
                return;
            }

            PlayerData.AddViewCount(list.Last().codeName);

            // Once this code name's view count reaches the target world's price_videoCount, that
            // world becomes both the highest unlocked and the selected world, and the map menu
            // loads.
            if(PlayerData.GetViewCount(list.Last().codeName) >= MasterFlow.instance.levelManifest.allWorlds[mapCodeAim].price_videoCount)
            {
                PlayerData.SetMapWorldMaxUnlocked(mapCodeAim);
                PlayerData.SetMapWorldSelected(mapCodeAim);
                MasterFlow.LoadScene(MasterFlow.MenuScene.Map, MasterFlow.SceneTransition.Hardcut);
            }
        }

        // Color Logic:
        List<UnlockableColor> colorList = MasterFlow.instance.unlockables.colors.Where(x => x.CodeName() == codeName).ToList();

        // Colors use the same per-name view count, with no index check. Reaching videoPrice adds
        // the color to the owned list.
        if (colorList.Any())
        {
            PlayerData.AddViewCount(colorList.Last().CodeName());

            if (PlayerData.GetViewCount(colorList.Last().CodeName()) >= colorList.Last().videoPrice)
            {
                PlayerData.AllWaterColorsAddName(colorList.Last().CodeName());
            }

            return;
        }
    }
}
