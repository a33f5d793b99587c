// A plain stand-in of the Unity engine (a host program, not rebuilt): only the members that the game's
// scripts call, and Engine, its own frame loop. It has no renderer and no real physics: sphere triggers only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString() { return name; }

        /// <summary>
        /// Removes at once, where Unity waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) gameObject.Remove();
            else if (obj is Component component) component.gameObject.components.Remove(component);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        // A live copy of a GameObject with its children; references inside it point at the copies.
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy((GameObject)(Object)original, null, copies);
            copy.name += "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object replacement))
                            field.SetValue(component, replacement);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copy.transform.Link(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Skip(1))
                copy.components.Add((Component)(copies[component] = (Object)component.MemberwiseClone()));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform, copies);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Unlike Unity, no Awake or OnEnable is called, here or on SetActive; a script's first
        /// message is Start, sent by Engine.Frame once the script is live.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal void Remove()
        {
            transform.Link(null);
            Drop();
        }

        void Drop()
        {
            scene.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.Drop();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal bool live { get { return GameObject.scene.Contains(gameObject) && gameObject.components.Contains(this) && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// As in Unity, the routine runs to its first yield at once, but no Coroutine is returned.
        /// A yield of anything but WaitForSeconds is due at the current time, so a routine started
        /// before the coroutine step of Engine.Frame resumes in that same frame, not the next.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Engine.Resume(this, routine); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        public Quaternion rotation { get { return _parent == null ? localRotation : _parent.rotation * localRotation; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        // Keeps the world position and rotation, as Unity does.
        public void SetParent(Transform parent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Link(parent);
            position = worldPosition;
            localRotation = parent == null ? worldRotation : Quaternion.Inverse(parent.rotation) * worldRotation;
        }

        internal void Link(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        // In the object's own axes.
        public void Translate(Vector3 translation) { position += rotation * translation; }

        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        /// <summary>
        /// Gives zero only at exactly zero length, where Unity also gives zero for lengths under a
        /// small epsilon.
        /// </summary>
        public Vector3 normalized { get { return magnitude > 0 ? this * (1 / magnitude) : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        // Degrees about z, then x, then y, as Unity turns them.
        public static Quaternion Euler(float x, float y, float z)
        {
            return Turn(y, new Vector3(0, 1, 0)) * Turn(x, new Vector3(1, 0, 0)) * Turn(z, new Vector3(0, 0, 1));
        }

        static Quaternion Turn(float degrees, Vector3 axis)
        {
            float half = degrees * Mathf.PI / 360;
            Vector3 v = axis * Mathf.Sin(half);
            return new Quaternion(v.x, v.y, v.z, Mathf.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                                  a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                                  a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                                  a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s, where Unity measures each frame; Engine.Frame sends FixedUpdate exactly
        /// once a frame with this same step.
        /// </summary>
        public static float deltaTime { get { return 1 / 60f; } }
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
    }

    public enum KeyCode { None, E }

    public static class Input
    {
        internal static KeyCode key;
        public static int touchCount { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return key == Input.key; }
    }

    // Saved in a file beside the running program.
    public static class PlayerPrefs
    {
        public static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        /// <summary>
        /// Only int values exist. The file is read on first use and cached until Forget, so changes
        /// made to it in between are not seen.
        /// </summary>
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs
        {
            get
            {
                return prefs ??= File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out int value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void Save() { File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value)); }
        internal static void Forget() { prefs = null; }
    }

    // The project's src/Resources/ (copied beside the program) and the prefabs that the host adds.
    public static class Resources
    {
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static void Add(string path, GameObject prefab)
        {
            prefab.Remove();
            prefabs[path] = prefab;
        }

        /// <summary>
        /// A registered prefab comes back as the very object added. Otherwise a file is matched by
        /// name with any extension, and any type but TextAsset is made an empty AudioClip, so
        /// asking for another type found as a file gives null here, unlike Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (prefabs.TryGetValue(path, out Object prefab)) return prefab as T;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            Object asset = file == null ? null : typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : new AudioClip();
            if (asset != null) asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }

    public class TextAsset : Object { public string text; }

    public class AudioClip : Object { }

    public class Collider : Component { }

    public class SphereCollider : Collider { public float radius = 0.5f; }

    public class TextMesh : Component { public string text; }

    public class LineRenderer : Component
    {
        public bool useWorldSpace;
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Animator : Component
    {
        /// <summary>
        /// Only the state name is printed; layer and normalizedTime are ignored.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Console.WriteLine($"[anim] {name}: {stateName}"); }
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// volume never affects what plays or prints.
        /// </summary>
        public float volume = 1;
        public void Play() { Say("plays"); }
        public void PlayOneShot(AudioClip clip) { Say(clip?.name); }
        public void Stop() { Say("stops"); }
        void Say(string what) { if (gameObject.activeInHierarchy) Console.WriteLine($"[sound] {name}: {what}"); }
    }

    public static class Application
    {
        public static string productName = "Spinner";
        public static void OpenURL(string url) { Console.WriteLine("[phone] opens " + url); }
    }

    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }

    // The phone: the calls made on an object are recorded; startActivity prints the intent it is given.
    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className) { this.className = className; }

        /// <summary>
        /// Records the call; where Unity returns the Java method's result, this gives the object
        /// itself if it is a T, or else T's default.
        /// </summary>
        public T Call<T>(string method, params object[] args)
        {
            Call(method, args);
            return this is T self ? self : default;
        }

        public void Call(string method, params object[] args)
        {
            calls.Add(method + "(" + string.Join(", ", args) + ")");
            if (method == "startActivity") Console.WriteLine("[phone] startActivity " + args[0]);
        }

        public T GetStatic<T>(string field)
        {
            string qualified = className + "." + field;
            return (T)(typeof(T) == typeof(string) ? qualified : (object)new AndroidJavaObject(qualified));
        }

        public override string ToString() { return className + " " + string.Join(" ", calls); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The stand-in's own frame loop (not a Unity API): one frame is 1/60 s of game time.
    public static class Engine
    {
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<Action> nextFrame = new List<Action>();
        static int frames;

        // The phone has no network while this is set; only a test's own call sets it.
        public static bool Offline;

        public static void Frame()
        {
            Time.time = ++frames * Time.deltaTime;
            List<Action> now = nextFrame;
            nextFrame = new List<Action>();
            now.ForEach(action => action());
            foreach (MonoBehaviour script in Scripts())
                if (!script.started && script.live)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            Scripts().ForEach(script => Send(script, "FixedUpdate"));
            Triggers();
            Scripts().ForEach(script => Send(script, "Update"));
            foreach (var r in routines.ToList())
                if (r.due <= Time.time)
                {
                    routines.Remove(r);
                    if (r.owner.live) Resume(r.owner, r.routine);
                }
            Input.touchCount = 0;
            Input.key = KeyCode.None;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Frame();
        }

        public static void Touch()
        {
            Input.touchCount = 1;
            Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.key = key;
            Frame();
        }

        // For services that answer on a later frame.
        public static void NextFrame(Action action) { nextFrame.Add(action); }

        // The program ends: PlayerPrefs are saved, as Unity does on quit, and the scene is cleared.
        public static void Quit()
        {
            PlayerPrefs.Save();
            PlayerPrefs.Forget();
            GameObject.scene.Clear();
            routines.Clear();
            touching.Clear();
            nextFrame.Clear();
            frames = 0;
            Time.time = 0;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static List<MonoBehaviour> Scripts()
        {
            return GameObject.scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            if (script.started && script.live)
                script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
        }

        // OnTriggerEnter to the scripts of both objects when two sphere colliders begin to overlap.
        static void Triggers()
        {
            // Unlike Unity, no isTrigger flag and no Rigidbody are needed, and OnTriggerStay and
            // OnTriggerExit are never sent.
            var colliders = GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<SphereCollider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].transform.position - colliders[j].transform.position).magnitude < colliders[i].radius + colliders[j].radius)
                        now.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(script => Send(script, "OnTriggerEnter", b));
                b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(script => Send(script, "OnTriggerEnter", a));
            }
            touching = now;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }

    public class Button : Component { }
}
