/*
 * Sends game events to Facebook, AppsFlyer and Firebase Analytics. Start initializes the Facebook
 * and AppsFlyer SDKs. A delayed LateStart then logs app-open, install and update events, checks
 * app-open milestones, and starts a 30-second loop that adds to the saved play time. Milestone
 * checks share one pattern: a sorted threshold list, a next milestone saved in PlayerData, and one
 * event for the bracket the current count falls into, so each bracket is logged once. The public
 * static methods build event names and hand them to LogEvent, which adds device details and sends
 * the event to all three services.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Firebase.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;



    private static void DebugLog(string message)
    {
        Debug.Log("ANALYTICS -- " + message);
    }

    void Initialize_FireBase()
    {

    }
    void Initialize_AppsFlyer()
    {
        string key = "APPSFLYER_DEV_KEY";
        string appId = "APPSFLYER_APP_ID";

        DebugLog("APPSFLYER: Initializing App ID: " + appId);
        
        AppsFlyer.setAppsFlyerKey(key);
        AppsFlyer.setAppID(appId);
        AppsFlyer.init(key, "AppsFlyerTrackerCallbacks");
    }
    void Initialize_Facebook()
    {
        // FB.Init completes asynchronously, so app activation for a fresh init happens in
        // InitCallback rather than here.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
            DebugLog("FACEBOOK: Initializing App ID: " + FB.AppId);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }
    void InitCallback()
    {
        
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            DebugLog("Failed to Initialize the Facebook SDK");
        }
    }
    void OnHideUnity(bool isGameShown)
    {
        // A time scale of 0 halts time-scaled updates, including the WaitForSeconds in
        // CheckCicles, while the game is hidden.
        if (!isGameShown)
        {
            // Pause the game - we want to stop the game running in the background.
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again.
            Time.timeScale = 1;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // mantém único
        if (instance != null)
            return;
        else
            instance = this;

        Initialize_Facebook();
        Initialize_AppsFlyer();

        // Invoke delays LateStart by ten times the frame delta at Start, so its events are sent
        // after the SDK init calls above have been issued.
        Invoke("LateStart", Time.deltaTime * 10);
    }

    void LateStart()
    {
        FB.LogAppEvent("fb_mobile_activate_app");
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);

        AppsFlyer.trackAppLaunch();
        AppsFlyer.trackRichEvent("fb_mobile_activate_app", new Dictionary<string, string>());

        CheckAppOpens();
        // The flag is saved before logging, so "installs" is sent once for the saved player data.
        if (PlayerData.GetHasPlayedEver() == false)
        {
            PlayerData.SetHasPlayedEver(true);
            HasPlayed_Ever();
        }
        // appWasUpdated is cleared here, so the update event fires once per run.
        if (PlayerData.appWasUpdated == true)
        {
            PlayerData.appWasUpdated = false;
            VersionUpdate_New();
        }

        StartCoroutine(CheckCicles());
    }

    static void LogEvent(string appEvent, float val)
    {
        // With no instance yet, nothing is sent, so calls made before any Start has run are
        // dropped.
        if (instance == null)
            return;

        DebugLog("event logged: " + appEvent + ": " + val);
        Dictionary<string, object> dic_fb = new Dictionary<string, object>();
        Dictionary<string, string> dic_ap = new Dictionary<string, string>();
        List<Parameter> list = new List<Parameter>();
        
        dic_fb.Add("appVersion", Application.version);
        dic_ap.Add("appVersion", Application.version);
        list.Add(new Parameter("appVersion", Application.version));

        dic_fb.Add("deviceName", SystemInfo.deviceName);
        dic_ap.Add("deviceName", SystemInfo.deviceName);
        list.Add(new Parameter("deviceName", SystemInfo.deviceName));

        dic_fb.Add("deviceType", SystemInfo.deviceType.ToString());
        dic_ap.Add("deviceType", SystemInfo.deviceType.ToString());
        list.Add(new Parameter("deviceType", SystemInfo.deviceType.ToString()));

        dic_fb.Add("deviceID", SystemInfo.deviceUniqueIdentifier);
        dic_ap.Add("deviceID", SystemInfo.deviceUniqueIdentifier);
        list.Add(new Parameter("deviceID", SystemInfo.deviceUniqueIdentifier));
        
        dic_fb.Add("OS", SystemInfo.operatingSystem);
        dic_ap.Add("OS", SystemInfo.operatingSystem);
        list.Add(new Parameter("OS", SystemInfo.operatingSystem));

        // Each service receives the same event name and five device fields, each in that SDK's own
        // container type.
        FB.LogAppEvent(appEvent: appEvent, parameters: dic_fb);
        AppsFlyer.trackRichEvent(appEvent, dic_ap);
        FirebaseAnalytics.LogEvent(appEvent, list.ToArray()) ;
    }

    /// <summary>
    /// App-open milestones sit one above each list entry because HasOpenedApp_Sum subtracts one.
    /// For example, with milestone 11 and sum 13, the bracket 11 ≤ 13 &lt; 16 matches,
    /// HasOpenedApp_Sum(11) logs back_10, and the milestone becomes 16. At 101 or more no bracket
    /// matches, so nothing is logged. Only one bracket is logged per call, even if several were
    /// passed.
    /// </summary>
    void CheckAppOpens()
    {
        List<int> list = new List<int>()
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, // first 10 logins are all logged
            15, 20, 25, 30, 40, 50, 60, 70, 80, 90, 100
        };

        int milestone = PlayerData.HasKey("appOpenedSumMileStone") ? PlayerData.GetInt("appOpenedSumMileStone") : list[0];
        int sum = PlayerData.GetOpenedAppSum();
        if (sum >= milestone)
        {
            for (int i = 1; i < list.Count; i++)
            {
                if (sum >= list[i - 1] + 1 && sum < list[i] + 1)
                {
                    sum = list[i - 1] + 1;
                    HasOpenedApp_Sum(sum);

                    milestone = list[i] + 1;

                    break;
                }
            }
        }
        PlayerData.SetInt("appOpenedSumMileStone", milestone);
    }
    /// <summary>
    /// The thresholds are every level from 1 to 100, then steps of 5 to 200, steps of 10 to 400,
    /// and steps of 100 to 1000. For example, with milestone 100 and max level 103, the bracket
    /// 100–105 matches, level_completed_100 is logged, and 105 is saved. From level 1000 on, no
    /// bracket matches.
    /// </summary>
    public static void CheckLevels()
    {
        DebugLog(Time.time + ": AnalyticsManager.cs maxLevel checked");
        List<int> list = new List<int>();

        for (int i = 1; i < 101; i++) list.Add(i);
        for (int i = 1; i < 21; i++) list.Add(100 + (i * 5));
        for (int i = 1; i < 21; i++) list.Add(200 + (i * 10));
        for (int i = 1; i < 7; i++) list.Add(400 + (i * 100));

        int milestone = PlayerData.HasKey("maxLevelMileStone") ? PlayerData.GetInt("maxLevelMileStone") : list[0];
        int level = PlayerData.GetMaxLevel();
        // Onboarding counts as complete once the max level reaches 6, and it is logged only once
        // per saved data.
        if (level >= 6 && PlayerData.GetCompletedOnBoardingEver() == false)
        {
            PlayerData.SetCompletedOnBoardingEver(true);
            CompletedOnBoarding_Ever();
        }

        DebugLog("maxLevel: " + level + ", milestone:" + milestone );
        if (level >= milestone)
        {
            for (int i = 1; i < list.Count; i++)
            {
                if (level >= list[i - 1] && level < list[i])
                {
                    level = list[i - 1];
                    HasCompletedLevel_Ever(level);

                    milestone = list[i];

                    break;
                }
            }
        }
        PlayerData.SetInt("maxLevelMileStone", milestone);
    }

    /// <summary>
    /// Runs for the life of this object. Each cycle adds a fixed 30 seconds rather than measured
    /// time, and because WaitForSeconds uses scaled time, the count stops while the time scale is
    /// 0.
    /// </summary>
    IEnumerator CheckCicles()
    {
        float deltaSeconds = 30f;

        while (true)
        {
            yield return new WaitForSeconds(deltaSeconds);
            DebugLog(Time.time + ": new AnalyticsManager.cs timer cycle");

            // keep count of played seconds:
            PlayerData.SetTotalSecondsPlayed(PlayerData.GetTotalSecondsPlayed() + deltaSeconds);
            
            CheckTimers();
        }
    }
    /// <summary>
    /// Saved seconds are floored to whole minutes before bracketing. For example, 1830 s gives 30
    /// minutes; with a milestone of 30 or below, the bracket 30–40 logs spent_minutes_30 and saves
    /// 40. Under 2 minutes, or at 5000 or more, nothing is logged.
    /// </summary>
    void CheckTimers()
    {
        List<int> list = new List<int>()
        {
            2, 5, 10, 15, 20, 25, 30, 40, 50, 60, 70, 100, 150, 200, 300, 400, 500, 1000, 2000, 5000
        };

        int milestone = PlayerData.HasKey("timePlayedMileStone") ? PlayerData.GetInt("timePlayedMileStone") : list[0];
        float totalSeconds = PlayerData.GetTotalSecondsPlayed();
        int totalMinutes = Mathf.FloorToInt(totalSeconds / 60);

        DebugLog("total time: " + totalMinutes + ", milestone:" + milestone);

        if (totalMinutes >= milestone)
        {
            for (int i = 1; i < list.Count; i++)
            {
                if (totalMinutes >= list[i - 1] && totalMinutes < list[i])
                {
                    totalMinutes = list[i - 1];
                    milestone = list[i];
                    HasPlayedMoreThanXMinutes_New(totalMinutes);
                    break;
                }
            }
        }
        PlayerData.SetInt("timePlayedMileStone", milestone);
    }

    void OnApplicationQuit()
    {
        CheckLevels();
    }



    // API
    public static void VersionUpdate_New()
    {
        string key = "game_update";

        LogEvent(key, 0f);
    }
    public static void HasPlayedMoreThanXMinutes_New(int minutes)
    {
        string key = "spent_minutes_" + minutes;

        LogEvent(key, minutes);
    }
    public static void CompletedOnBoarding_Ever()
    {
        string key = "onboarding_completed";

        LogEvent(key, 0f);
    }
    public static void HasPlayed_Ever()
    {
        string key = "installs";

        LogEvent(key, 0);
    }
    /// <summary>
    /// Besides the custom event, the standard level events of Facebook and Firebase are sent with
    /// the level as their value.
    /// </summary>
    public static void HasCompletedLevel_Ever(int level)
    {
        string key = "level_completed_" + level;

        LogEvent(key, level);

        FB.LogAppEvent(
                appEvent: "fb_mobile_level_achieved",
                    valueToSum: level);
        FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventLevelEnd,
                    FirebaseAnalytics.EventLevelEnd, level);
    }
    public static void HasWatchedRewardedAds_Ever()
    {
        string key = "rewardedads_view";

        LogEvent(key, 0);
    }
    public static void HasPurchased_Ever()
    {
        string key = "inapp_orders";

        LogEvent(key, 0);
    }
    public static void HasWatchedCrossPromotion_Ever()
    {
        string key = "crosspromotion_view";
        LogEvent(key, 0);
    }
    public static void HasClickedCrossPromotion_Ever()
    {
        string key = "crosspromotion_click";
        LogEvent(key, 0);
    }
    public static void HasSharedSocialMedia_Ever()
    {
        string key = "share_socialnetwork";
        LogEvent(key, 0);
    }
    /// <summary>
    /// The lifetime total is rounded down to the start of its bracket and logged only when it
    /// exceeds the saved amount. For example, 12.49 becomes 10, so spent_10 plus the currency code
    /// is logged and 10 is saved. Totals under 1 or at 50 and above match no bracket and keep their
    /// raw value, which is truncated when saved.
    /// </summary>
    public static void HasSpentMoney_Sum()
    {
        List<int> list = new List<int>()
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, // first 10 purchases are all logged
            15, 20, 25, 30, 50,
        };

        float sum = PlayerData.GetTotalMoneySpent();
        string curr = PlayerData.GetPlayerCurrency();

        for (int i = 1; i < list.Count; i++)
        {
            if (sum >= list[i-1] && sum < list[i])
            {
                sum = list[i - 1];
                break;
            }
        }
        if (sum <= PlayerData.GetMoneySpentAnalytics())
            { return; }

        PlayerData.SetMoneySpentAnalytics((int)sum);
        string key = "spent_" + sum + curr;
        LogEvent(key, sum);
    }

    public static void HasWatchedInterstitial_Sum(int sum)
    {
        string key = "view_interstetial_" + sum;

        LogEvent(key, sum);
    }
    public static void HasOpenedApp_Sum(int sum)
    {

        // The argument is reduced by one, and nothing is logged for 0 or less.
        sum--; // pegamos a soma anterior para não contar 2x o último app
        if (sum <= 0)
            return;

        string key = "back_" + sum;

        LogEvent(key, sum);
    }
}
