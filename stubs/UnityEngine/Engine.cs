// Stand-in for the Unity engine: the members that the scripts call, each doing what the engine does with them,
// and the engine's player loop (PlayerLoop), which the start runs in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class GameObject
    {
        public bool activeSelf = true;
        public Transform transform = new Transform();
        public List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject()
        {
            PlayerLoop.scene.Add(this);
        }

        /// <summary>
        /// Only the flag changes; Unity would also call OnEnable or OnDisable on the object's
        /// components.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : MonoBehaviour
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Unity calls Awake on the new component at once; here nothing is called until a frame's
        /// Start.
        /// </summary>
        public MonoBehaviour AddComponent(Type type)
        {
            var component = (MonoBehaviour)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Transform
    {
        public Vector3 localPosition;
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.components.OfType<T>().FirstOrDefault();
        }

        public static T FindObjectOfType<T>()
        {
            return PlayerLoop.Live().OfType<T>().FirstOrDefault();
        }

        // WWW blocks, so a coroutine runs to its end at once.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            try
            {
                // Every yield passes within this call, where Unity resumes after a frame; an
                // exception ends the routine and is only logged.
                while (routine.MoveNext())
                {
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            return new Coroutine();
        }
    }

    public static class PlayerLoop
    {
        public static List<GameObject> scene = new List<GameObject>();

        // Each frame: Start once on every new component of the active GameObjects, then Update on the started ones.
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                foreach (var component in Live().Where(c => !c.started))
                {
                    component.started = true;
                    Call(component, "Start");
                }
                foreach (var component in Live().Where(c => c.started))
                {
                    Call(component, "Update");
                }
                Input.key = null;
            }
        }

        internal static List<MonoBehaviour> Live()
        {
            return scene.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();
        }

        static void Call(MonoBehaviour component, string name)
        {
            var method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (method != null)
                    method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Input
    {
        public static string key;   // the key held in this frame, set by the host

        public static bool GetKey(string name)
        {
            return name == key;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Unity ends the player after raising quitting; here only the event is raised.
        /// </summary>
        public static void Quit()
        {
            if (quitting != null)
                quitting();
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = string.Empty;
    }

    public static class PlayerPrefs
    {
        static string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
        static string path = Path.Combine(config, "unity3d", "prefs.json");
        static Dictionary<string, string> prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }
    }

    public class WWWForm
    {
        List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
        }
    }

    public class WWW
    {
        static HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        public string text;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(postData);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            foreach (var header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);

            HttpResponseMessage response;
            try
            {
                response = client.Send(request);
            }
            catch (HttpRequestException)
            {
                text = string.Empty;   // as Unity's WWW on a failed request: an empty text and no headers
                return;
            }
            text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
            foreach (var header in response.Headers.Concat(response.Content.Headers))
                responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
