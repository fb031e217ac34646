// Stand-in for the Unity engine, which is not here: only the objects, components, messages,
// coroutines, scenes, UI and services that the scripts call, plus the host side (Engine) that the
// Player and the tests drive. No scene or prefab files exist, so AddComponent and GetComponent wire
// an object as its prefab would have been wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>The host side: runs frames, lists the scene's roots and starts afresh.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            SceneManagement.SceneManager.Activate();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (!go.activeInHierarchy) break;
                    if (!b.started)
                    {
                        b.started = true;
                        b.Send("Start");
                    }
                    b.Send("Update");
                }
            }
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.owner.gameObject.activeInHierarchy || !c.Step()) routines.Remove(c);
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            return objects.Where(o => o.transform.parent is null).ToArray();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            routines.Clear();
            PlayerPrefs.DeleteAll();
            AndroidJavaObject.calls.Clear();
            RenderTexture.temporaries.Clear();
            Application.version = "1.0";
            Application.platform = RuntimePlatform.Android;
            SceneManagement.SceneManager.loading = null;
        }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // As in Unity, a destroyed object equals null.
        private static bool Dead(Object o) => o is null || o.destroyed || (o is Component c && c.gameObject.destroyed);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Dead(a) && Dead(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject is destroyed here, and at once; a component passed in is left as it
        /// is. Unity instead removes a component and delays all destruction until the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go is null || go.destroyed) return;
            foreach (Transform child in go.transform) Destroy(child.gameObject);
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) b.Send("OnDestroy");
            go.destroyed = true;
            Engine.objects.Remove(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // The copy is a new object with exactly the original's name and only the prefab's
            // script. Unity instead clones every component and child and adds "(Clone)" to the
            // name.
            GameObject go = new GameObject(original.name);
            go.transform.parent = parent;
            if (original.prefab != null) go.AddComponent(original.prefab);
            return go;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        internal readonly Type prefab;
        internal bool kept;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        // A prefab as Resources holds it: not in the scene, carrying the script of its name.
        internal GameObject(string name, Type prefab)
        {
            this.name = name;
            this.prefab = prefab;
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Notify(value ? "OnEnable" : "OnDisable");
        }

        private void Notify(string message)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) b.Send(message);
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf) child.gameObject.Notify(message);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Each null public field that holds objects or components gets child objects named after it,
        // as the prefab would have wired them; arrays get 30.
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type part = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (f.GetValue(c) != null || (part != typeof(GameObject) && !part.IsSubclassOf(typeof(Component)))) continue;
                if (!f.FieldType.IsArray)
                {
                    f.SetValue(c, Child(f.Name, part));
                    continue;
                }
                Array parts = Array.CreateInstance(part, 30);
                for (int i = 0; i < parts.Length; i++) parts.SetValue(Child(f.Name + "[" + i + "]", part), i);
                f.SetValue(c, parts);
            }
            if (c is MonoBehaviour b)
            {
                // Awake is sent even when the object is inactive. Unity holds Awake back until the
                // object is first active.
                b.Send("Awake");
                if (activeInHierarchy) b.Send("OnEnable");
            }
            return c;
        }

        private object Child(string name, Type part)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = transform;
            return part == typeof(GameObject) ? child : (object)child.GetComponent(part);
        }

        // What the prefab lacks is added, as the prefab would have had it.
        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            // A missing component is added and returned, so this never gives null. Unity's
            // GetComponent returns null instead.
            return components.FirstOrDefault(type.IsInstanceOfType) ?? AddComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (c.Next()) Engine.routines.Add(c);
            return c;
        }

        // Messages are called by name, private ones too, as Unity does.
        internal void Send(string message)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        private float wakeTime;

        internal bool Next()
        {
            if (!routine.MoveNext()) return false;
            if (routine.Current is WaitForSeconds w) wakeTime = Time.time + w.seconds;
            return true;
        }

        // Steps once a frame, once what it waits for is done.
        internal bool Step()
        {
            if (Time.time < wakeTime || (routine.Current is AsyncOperation op && !op.isDone)) return true;
            return Next();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress = 0.9f;
        public bool allowSceneActivation = true;
        public bool isDone;
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 position;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920. Unity reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }

        // The browser is a host: the address is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs live only in memory for the life of the process. Unity saves them to the device's
        /// storage.
        /// </summary>
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) ? (int)v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) ? (string)v : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Resources
    {
        // A prefab carries the script named like the path's last part, if there is one; art is blank.
        public static T Load<T>(string path) where T : Object
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = name };
            // A path with no asset still gives a new object, with a null script when no
            // MonoBehaviour type has that name. Unity returns null for such a path, and each call
            // here makes a fresh object.
            Type script = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null && t.IsSubclassOf(typeof(MonoBehaviour)));
            return (T)(Object)new GameObject(name, script);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum RenderTextureFormat { ARGB32 }

    public class RenderTexture : Texture
    {
        // The temporaries handed out and not yet released.
        public static readonly List<RenderTexture> temporaries = new List<RenderTexture>();

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture t = new RenderTexture { width = width, height = height };
            temporaries.Add(t);
            return t;
        }

        public static void ReleaseTemporary(RenderTexture temp) => temporaries.Remove(temp);
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Playing logs the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            Debug.Log("play " + clip.name);
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => Debug.Log("play " + clip.name);
    }

    /// <summary>The request is made, and done, when constructed.</summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        public readonly string text;
        public readonly string error;

        public WWW(string url, WWWForm form = null)
        {
            try
            {
                // The request blocks the frame until the server answers. Unity's WWW downloads in
                // the background while a coroutine yields on it.
                HttpResponseMessage r = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = r.Content.ReadAsStringAsync().Result;
                if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// Any answer without an error gives a blank 2 by 2 texture. Unity decodes the downloaded
        /// image instead.
        /// </summary>
        public Texture2D texture => error == null ? new Texture2D(2, 2) : null;
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    /// <summary>A load takes place at the next frame once activation is allowed.</summary>
    public static class SceneManager
    {
        internal static AsyncOperation loading;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return loading = new AsyncOperation { scene = sceneName };
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        internal static void Activate()
        {
            AsyncOperation op = loading;
            if (op == null || !op.allowSceneActivation) return;
            loading = null;
            foreach (GameObject go in Engine.Roots())
            {
                if (!go.kept) Object.Destroy(go);
            }
            sceneLoaded?.Invoke(new Scene { name = op.scene }, LoadSceneMode.Single);
            op.isDone = true;
        }
    }
}
