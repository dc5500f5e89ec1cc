// Stand-in for the Unity engine's player loop and its static services (Time, Input, Application,
// Debug, PlayerPrefs, JsonUtility, SystemInfo, Random, SceneManager), written for this project
// from the calls its scripts make. Not Unity's code. Engine is the host's side: it runs frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: scenes, frames, input. Not part of Unity's API.</summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
        }

        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static bool loading;
        static int? pendingScene;

        internal static event Action TweenStep;
        public static event Action Quit;
        public static bool QuitRequested { get; internal set; }
        public static int ActiveSceneIndex { get; private set; } = -1;

        /// <summary>The main thread's SynchronizationContext: awaits and socket events continue inside frames.</summary>
        public static SynchronizationContext MainThread => context;

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        /// <summary>Makes an object that lives outside any scene, as a prefab or asset does.</summary>
        public static GameObject Asset(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>The live root objects, in the order they were made.</summary>
        public static IEnumerable<GameObject> Roots() => GameObject.all.Where(g => g.isLive && g.transform.parent == null).ToList();

        /// <summary>Ends everything that runs, scenes and kept objects alike, as a new start of the player does.</summary>
        public static void Reset()
        {
            foreach (var go in Roots())
                Object.Destroy(go);
            routines.Clear();
            destroys.Clear();
            context.Clear();
            pendingScene = null;
            QuitRequested = false;
        }

        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        public static void SetMousePosition(Vector3 screenPoint) => Input.mousePosition = screenPoint;

        /// <summary>Runs one frame: scene load, posted continuations, Start, Update, coroutines, tweens, delayed destroys.</summary>
        public static void Frame(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.down = new HashSet<KeyCode>(Input.pressed);
            Input.pressed.Clear();

            if (pendingScene.HasValue)
            {
                int index = pendingScene.Value;
                pendingScene = null;
                Load(index);
            }
            context.Run();

            foreach (var b in LiveBehaviours().Where(b => !b.started))
            {
                if (!b.enabled || !b.gameObject.activeInHierarchy || b.destroyed)
                    continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine)
                    StartCoroutine((MonoBehaviour)b, routine);
            }
            foreach (var b in LiveBehaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, "Update");

            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r))
                    continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                    continue;
                }
                if (Time.time >= r.wakeAt)
                    Step(r);
            }
            TweenStep?.Invoke();

            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                Object.Destroy(d.target);
            }
            Input.down.Clear();
        }

        static IEnumerable<Behaviour> LiveBehaviours() =>
            GameObject.all.Where(g => g.isLive).SelectMany(g => g.components).OfType<Behaviour>().ToList();

        internal static void LoadScene(int index) => pendingScene = index;

        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;

        /// <summary>Destroys the scene's objects but those kept on load, then builds the new scene.</summary>
        static void Load(int index)
        {
            foreach (var go in GameObject.all.ToList())
                if (go.isLive && go.transform.parent == null && !go.keptOnLoad)
                    Object.Destroy(go);
            ActiveSceneIndex = index;
            loading = true;
            try
            {
                scenes[index].build();
            }
            finally
            {
                loading = false;
            }
            foreach (var go in GameObject.all.ToList())
                if (go.isLive && go.activeInHierarchy)
                    foreach (var b in go.components.OfType<Behaviour>().ToList())
                        Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed)
                Call(b, "OnEnable");
        }

        internal static void Added(Component c)
        {
            if (!loading && c is Behaviour b && c.gameObject.isLive && c.gameObject.activeInHierarchy)
                Awaken(b);
        }

        internal static void Instantiated(GameObject root, IEnumerable<Component> components)
        {
            if (loading || !root.isLive)
                return;
            foreach (var b in components.OfType<Behaviour>().ToList())
                if (b.gameObject.activeInHierarchy)
                    Awaken(b);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (loading || !go.isLive)
                return;
            foreach (var b in ActiveSubtree(go, true).SelectMany(g => g.components).OfType<Behaviour>().ToList())
            {
                if (active)
                    Awaken(b);
                else if (b.awoken && b.enabled)
                    Call(b, "OnDisable");
            }
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go, bool isRoot)
        {
            if (!isRoot && !go.activeSelf)
                yield break;
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in ActiveSubtree(c.gameObject, false))
                    yield return g;
        }

        /// <summary>Calls a lifecycle message by name if the component's class has it, logging what it throws.</summary>
        internal static object Call(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null)
                return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.wakeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time + 1e-6f;
        }

        internal static void DestroyLater(Object target, float delay) => destroys.Add((target, Time.time + delay));

        internal static void RequestQuit()
        {
            QuitRequested = true;
            Quit?.Invoke();
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override SynchronizationContext CreateCopy() => this;

            public void Clear() => queue.Clear();

            public void Run()
            {
                int count = queue.Count;
                while (count-- > 0 && queue.TryDequeue(out var item))
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public sealed class Coroutine { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Engine.RequestQuit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user, as a phone's id is for the phone.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var seed = Environment.MachineName + "/" + Environment.UserName;
                var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    /// <summary>Kept in a JSON file (PLAYERPREFS_PATH, or playerprefs.json in the user's data folder).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ludo", "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        /// <summary>Forgets what was read, so the next read comes from the file (a new start of the game).</summary>
        public static void Reload() => values = null;
    }

    /// <summary>Unity's rules: public and [SerializeField] fields, no properties, enums as numbers.</summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serializer.SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, settings);
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);

        public static float Range(float min, float max) => min + (float)System.Random.Shared.NextDouble() * (max - min);
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation { }

    public static class SceneManager
    {
        public static void LoadScene(int buildIndex) => Engine.LoadScene(buildIndex);

        public static void LoadScene(string name) => Engine.LoadScene(Engine.SceneIndex(name));

        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            Engine.LoadScene(buildIndex);
            return new AsyncOperation();
        }
    }
}
