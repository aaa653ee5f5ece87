// Stand-in for the Unity engine (the engine itself is not rebuilt): objects and components, the
// messages Unity sends by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines, scene loads, assets, the data folder, the device id, Input and the camera.
// The host (example/ or a test) builds scenes through SceneManager.buildScene and runs frames with Host.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) { return (bool)a || (bool)b ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static void DontDestroyOnLoad(Object target) { GameObject.Of(target).keep = true; }

        /// <summary>Copies the object with its components; fields that point into the original point into the copy.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = GameObject.Of(original);
            var copy = new GameObject(source.name + "(Clone)", false) { tag = source.tag };
            var map = new Dictionary<object, object> { { source, copy } };
            foreach (var c in source.components)
            {
                // MemberwiseClone copies every field, private ones too, and lists or arrays stay
                // shared with the original, while Unity's Instantiate copies only serialized
                // fields and gives the copy its own arrays and lists.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                var behaviour = clone as MonoBehaviour;
                if (!ReferenceEquals(behaviour, null)) behaviour.awoken = behaviour.started = false;
                map[c] = clone;
                copy.components.Add(clone);
            }
            foreach (var clone in copy.components)
                for (var t = clone.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(clone), mapped;
                        if (value != null && map.TryGetValue(value, out mapped)) f.SetValue(clone, mapped);
                    }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool keep;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; }
        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject(string name) : this(name, true) { AddComponent<Transform>(); }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            scene.Add(this);
        }

        internal static GameObject Of(Object o) { var c = o as Component; return ReferenceEquals(c, null) ? (GameObject)o : c.gameObject; }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            var behaviour = c as MonoBehaviour;
            if (activeSelf && !ReferenceEquals(behaviour, null)) behaviour.Enable();
            return c;
        }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public bool CompareTag(string value) { return tag == value; }

        public void SetActive(bool value)
        {
            if (value == activeSelf || destroyed) return;
            activeSelf = value;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                if (value) b.Enable(); else b.Send("OnDisable");
        }

        internal void Destroy()
        {
            if (activeSelf) SetActive(false);
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) if (b.awoken) b.Send("OnDestroy");
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public bool CompareTag(string value) { return gameObject.CompareTag(value); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Send(string message)
        {
            var m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // DoNotWrapExceptions lets an exception in a message leave Send and stop the rest of
            // the frame, while Unity logs an exception from one script and goes on with the
            // others.
            if (m != null) m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        internal void Enable()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            Send("OnEnable");
        }

        /// <summary>Runs the routine to its first yield; `yield return null` waits a frame, WaitForSeconds its time.</summary>
        public void StartCoroutine(IEnumerator routine) { Host.Step(new Host.Routine { owner = this, body = routine }); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; }
        static List<Routine> _routines = new List<Routine>();

        internal static void Step(Routine r)
        {
            _routines.Remove(r);
            if (!r.owner || !r.owner.gameObject.activeSelf || !r.body.MoveNext()) return;
            var wait = r.body.Current as WaitForSeconds;
            r.until = Time.time + (wait == null ? 0 : wait.seconds);
            _routines.Add(r);
        }

        static void SendAll(string message)
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
                if (b && b.gameObject.activeSelf) b.Send(message);
        }

        /// <summary>One frame: Start where due, physics, Update, coroutines, LateUpdate; then Input's frame ends.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>().Where(x => !x.started))
            {
                b.started = true;
                b.Send("Start");
            }
            Physics2D.Simulate();
            SendAll("Update");
            foreach (var r in _routines.ToList()) if (Time.time >= r.until) Step(r);
            SendAll("LateUpdate");
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// deltaTime is a fixed 0.02 and time moves only in Host.Frame, unlike Unity, where both
        /// follow the real clock.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static string productName = "Game";
        /// <summary>A real folder; tests point it at their own.</summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties and leaves out private fields marked
        /// SerializeField, whereas Unity's JsonUtility writes public and SerializeField fields and
        /// no properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), _options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, _options); }
    }

    /// <summary>Assets that the host registers under a folder name.</summary>
    public static class Resources
    {
        static Dictionary<string, List<Object>> _assets = new Dictionary<string, List<Object>>();
        public static void Register(string path, Object asset)
        {
            if (!_assets.ContainsKey(path)) _assets[path] = new List<Object>();
            _assets[path].Add(asset);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return _assets.ContainsKey(path) ? _assets[path].OfType<T>().ToArray() : new T[0];
        }
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host sets the pointer (screen point), whether the button is held, and a key pressed this frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static KeyCode keyPressed;
        static bool _wasHeld;
        /// <summary>
        /// The button argument is ignored: every button reads the one mouseHeld flag, where Unity
        /// tracks each button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return mouseHeld && !_wasHeld; }
        public static bool GetMouseButtonUp(int button) { return !mouseHeld && _wasHeld; }
        public static bool GetKeyDown(KeyCode key) { return keyPressed == key; }
        internal static void EndFrame() { _wasHeld = mouseHeld; keyPressed = KeyCode.None; }
    }

    /// <summary>The main camera maps screen points to world points one to one.</summary>
    public class Camera
    {
        public static Camera main = new Camera();
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Sprite : Object { }
    public class ParticleSystem : Component { }
    public class Mesh
    {
        public Vector3[] vertices;
        public int[] triangles;
    }
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }
    public class Material
    {
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public void SetColor(string property, Color value) { _colors[property] = value; }
        public Color GetColor(string property) { return _colors[property]; }
    }

    /// <summary>A curve without keys: it evaluates to 0.</summary>
    public class AnimationCurve
    {
        public float Evaluate(float time) { return 0; }
    }

    public class SerializeField : Attribute { }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Set by the host: builds the named scene as Unity would load it.</summary>
        public static Action<string> buildScene;
        /// <summary>
        /// The old objects are destroyed and the new scene is built inside this call, while Unity
        /// finishes a LoadScene only in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var g in GameObject.scene.Where(x => !x.keep).ToList()) g.Destroy();
            buildScene(sceneName);
        }
    }
}
