// Stand-in for the AppLovin ads plugin, an ad service. A rewarded ad is "loaded" at once; showing it sends,
// on later frames as the plugin does, DISPLAYEDREWARDED then HIDDENREWARDED to the listener object's
// onAppLovinEventReceived. The banner only prints what it does.
using System.Linq;
using UnityEngine;

public static class AppLovin
{
    static string listener;
    static bool rewardedLoaded;

    static void Send(string ev) => Engine.Schedule(null, 0, () =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == listener)?.gameObject.SendMessage("onAppLovinEventReceived", ev));

    public static void InitializeSdk() => Debug.Log("APPLOVIN -- sdk initialized");
    public static void PreloadInterstitial() { }
    public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;
    public static bool IsIncentInterstitialReady() => rewardedLoaded;

    public static void LoadRewardedInterstitial()
    {
        rewardedLoaded = true;
        Send("LOADEDREWARDED");
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedLoaded) return;
        rewardedLoaded = false;
        Debug.Log("APPLOVIN -- rewarded video shown");
        Engine.Schedule(null, 0, () => { Send("DISPLAYEDREWARDED"); Send("HIDDENREWARDED"); });
    }

    public static void ShowAd(float x, float y) => Debug.Log("APPLOVIN -- banner shown");
    public static void HideAd() => Debug.Log("APPLOVIN -- banner hidden");
}
