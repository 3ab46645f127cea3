// Stand-in for the Unity player loop (UnityEngine, UnityEngine.SceneManagement): simulated frames and time,
// Awake/Start/Update, Invoke and coroutines, deferred Destroy, the scene build list and its loading,
// Input, Screen, PlayerPrefs kept in a file, Debug, Application and SystemInfo.
// Engine is what the host drives in Unity's place; it is not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        class Job { public MonoBehaviour owner; public float due; public int frame; public Action run; public IEnumerator routine; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static List<Job> jobs = new List<Job>();
        static readonly List<(string path, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int frame, pendingScene = -1;
        internal static int activeScene = -1;

        /// <summary>Called with the build index before a scene is built.</summary>
        public static event Action<int> SceneLoading;

        public static void AddScene(string path, Action build) => scenes.Add((path, build));
        internal static int SceneCount => scenes.Count;
        internal static string ScenePath(int index) => index >= 0 && index < scenes.Count ? scenes[index].path : "";

        /// <summary>Loads scene 0, as the player does at start.</summary>
        public static void Boot() => LoadNow(0);

        /// <summary>Marks a hierarchy as an asset (a prefab): in no scene, it never gets calls.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform) MakeAsset(child.gameObject);
            return go;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>The live objects of the loaded scenes, active or not.</summary>
        public static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed && !g.asset);
        internal static GameObject Root(Object o)
        {
            var t = (o as GameObject)?.transform ?? ((Component)o).transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 2);
            return methods[(type, name)] = m;
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.WriteLine("EXCEPTION in " + m.DeclaringType.Name + "." + m.Name + ": " + e.InnerException); }
        }

        static void Message(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name);
            if (m != null && m.GetParameters().Length == args.Length) Call(c, m, args);
        }

        static void Awake(MonoBehaviour c) { c.awoken = true; Message(c, "Awake"); }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (building) deferred.Add(b);
            else if (c.gameObject.activeInHierarchy && !c.gameObject.asset) Awake(b);
        }

        internal static void Wake(GameObject go)
        {
            if (building || go.asset || !go.activeInHierarchy) return;
            foreach (var c in go.components.OfType<MonoBehaviour>().Where(c => !c.awoken && !c.destroyed).ToList()) Awake(c);
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        internal static void Destroy(Object o) { if ((object)o != null) toDestroy.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        internal static void Schedule(MonoBehaviour owner, float delay, Action run) =>
            jobs.Add(new Job { owner = owner, due = Time.time + delay, frame = frame, run = run });

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var job = new Job { owner = owner, routine = routine };
            Step(job);
            return new Coroutine();
        }

        static void Step(Job job)
        {
            bool more;
            try { more = job.routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine("EXCEPTION in coroutine: " + e); more = false; }
            if (!more) return;
            job.frame = frame;
            job.due = Time.time + (job.routine.Current is WaitForSeconds w ? w.seconds : 0);
            jobs.Add(job);
        }

        internal static void StopCoroutines(MonoBehaviour owner) => jobs.RemoveAll(j => j.owner == (object)owner && j.routine != null);

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;

            for (bool again = true; again;)
            {
                again = false;
                foreach (var c in Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.awoken && !c.started && c.enabled))
                {
                    c.started = true; again = true;
                    Message(c, "Start");
                }
            }
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.started && c.enabled)) Message(c, "Update");
            foreach (var a in Object.FindObjectsOfType<Animator>()) a.Tick();

            var due = jobs.Where(j => j.frame < frame && Time.time + 1e-5f >= j.due).ToList();
            jobs = jobs.Except(due).ToList();
            foreach (var j in due)
            {
                if (j.owner != null && (j.owner.destroyed || (j.routine != null && !j.owner.gameObject.activeInHierarchy))) continue;
                if (j.routine != null) Step(j); else j.run();
            }

            // Called on every active script that declares OnRenderImage, with blank textures,
            // while Unity calls it only on scripts attached to a camera.
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>().Where(c => Method(c.GetType(), "OnRenderImage") != null)) Message(c, "OnRenderImage", new RenderTexture(), new RenderTexture());

            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            objects.RemoveAll(g => g.destroyed);
            // Prefs reach the file at the end of any frame that changed a key, and on Quit; Unity
            // writes them on PlayerPrefs.Save and on quitting.
            PlayerPrefs.Flush();
            if (pendingScene >= 0) LoadNow(pendingScene);
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end - 1e-4f;) Frame();
        }

        public static void Quit()
        {
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>()) Message(c, "OnApplicationQuit");
            PlayerPrefs.Flush();
        }

        internal static void RequestScene(int index) => pendingScene = index;

        static void LoadNow(int index)
        {
            pendingScene = -1;
            foreach (var go in Objects().Where(g => !Root(g).keep).ToList()) DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            toDestroy.RemoveAll(o => o.destroyed);
            activeScene = index;
            SceneLoading?.Invoke(index);
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var c in deferred.ToList().Where(c => !c.awoken && !c.destroyed && !c.gameObject.asset && c.gameObject.activeInHierarchy)) Awake(c);
            deferred.Clear();
        }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale = 1;
        /// <summary>
        /// Fixed at a sixtieth of a second times timeScale; Unity measures each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime => 1f / 60f * timeScale;
    }

    public static class Input
    {
        static bool held, wasHeld;
        public static Vector3 mousePosition { get; set; }
        /// <summary>Set by the host for the next frame: where the pointer is and whether it is pressed.</summary>
        public static void SetMouse(Vector3 position, bool pressed) { mousePosition = position; held = pressed; }
        /// <summary>
        /// The button index is ignored by all three queries, so any button reads as the one
        /// pressed; Unity tracks each button apart.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => !held && wasHeld;
        internal static void EndFrame() => wasHeld = held;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes the host may set; Unity reports the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static string version = "1.0";
        /// <summary>
        /// Only prints the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OPEN URL " + url);
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// Always Desktop here, whatever the machine.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static bool dirty;
        static string file = "playerprefs.txt";

        /// <summary>The file the keys are kept in (set by the host or a test before the game starts).</summary>
        public static string path { get => file; set { file = value; values = null; } }

        static Dictionary<string, object> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, object>();
            if (!File.Exists(file)) return values;
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split('\t', 3);
                if (p.Length < 3) continue;
                values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
            }
            return values;
        }

        static void Set(string key, object value)
        {
            if (Values().TryGetValue(key, out var old) && Equals(old, value)) return;
            values[key] = value; dirty = true;
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key) => Values().TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values().TryGetValue(key, out var v) && v is float f ? f : 0;
        public static string GetString(string key) => Values().TryGetValue(key, out var v) && v is string s ? s : "";
        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static void DeleteKey(string key) { Values().Remove(key); dirty = true; }
        public static void DeleteAll() { Values().Clear(); dirty = true; }

        /// <summary>Every key with its value, for the host's listing.</summary>
        public static IEnumerable<KeyValuePair<string, object>> All() => Values().OrderBy(k => k.Key, StringComparer.Ordinal);

        internal static void Flush()
        {
            if (!dirty) return;
            dirty = false;
            File.WriteAllLines(file, Values().Select(k => k.Key + "\t" + (k.Value is int ? "i" : k.Value is float ? "f" : "s") + "\t" +
                (k.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(k.Value, CultureInfo.InvariantCulture)).Replace('\n', ' ')));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name => System.IO.Path.GetFileNameWithoutExtension(Engine.ScenePath(buildIndex));
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => Engine.ScenePath(buildIndex);
    }
}
