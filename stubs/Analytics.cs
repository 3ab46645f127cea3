// Stand-ins for the analytics SDKs: Facebook (Facebook.Unity.FB), Firebase (Firebase.Analytics) and
// AppsFlyer. Initialisation succeeds; each event sent is printed as one line with its name and values.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static string AppId = "";

        /// <summary>
        /// Unlike the Facebook SDK, which initialises asynchronously, this stub marks itself
        /// initialised and calls onInitComplete before returning; onHideUnity is ignored.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("FACEBOOK -- app activated");

        public static void LogAppEvent(string appEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("FACEBOOK -- " + appEvent + (valueToSum.HasValue ? " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") +
                (parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}"));
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;
        public Parameter(string name, string value) { text = name + "=" + value; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventLogin = "login";
        public const string EventLevelEnd = "level_end";

        public static void LogEvent(string name) => Debug.Log("FIREBASE -- " + name);
        public static void LogEvent(string name, string parameterName, int parameterValue) => Debug.Log("FIREBASE -- " + name + " {" + parameterName + "=" + parameterValue + "}");
        public static void LogEvent(string name, params Parameter[] parameters) => Debug.Log("FIREBASE -- " + name + " {" + string.Join(", ", parameters.Select(p => p.text)) + "}");
    }
}

public static class AppsFlyer
{
    /// <summary>
    /// These two ignore their arguments, unlike AppsFlyer, which keeps them for init.
    /// </summary>
    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appId) { }
    public static void init(string key, string callbackObject) => Debug.Log("APPSFLYER -- initialized");
    public static void trackAppLaunch() => Debug.Log("APPSFLYER -- app launch");
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Debug.Log("APPSFLYER -- " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}");
}
