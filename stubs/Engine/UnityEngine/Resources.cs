// Stand-in for Unity (Resources, Application, PlayerPrefs, WWW): files next to the program, a prefs file, HTTP through .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Resources/<path>.<ext>: .prefab placeholder (JSON tree of names and components), .asset (JSON of a
    // ScriptableObject's public fields), .txt/.json/.xml/.bytes text assets, .wav/.mp3/.ogg blank audio clips.
    public static class Resources
    {
        static readonly string[] extensions = { ".prefab", ".asset", ".txt", ".json", ".xml", ".bytes", ".wav", ".mp3", ".ogg" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load<Object>(path); }

        // The same object for the same path until UnloadUnusedAssets; null where no file (or no file of type T) is.
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out Object o) && o) return o as T;
            string file = extensions.Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            string ext = Path.GetExtension(file);
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab") o = Prefab(name, JsonNode.Parse(File.ReadAllText(file)));
            else if (ext == ".asset") o = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T) != typeof(ScriptableObject) ? (Object)JsonSerializer.Deserialize(File.ReadAllText(file), typeof(T), json) : null;
            else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") o = new AudioClip();
            else o = new TextAsset(File.ReadAllBytes(file));
            if (!(o is T)) return null;
            o.name = name;
            loaded[path] = o;
            return (T)o;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            loaded.Clear();
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        // A template GameObject outside the scene: {"components":[type full names],"children":[{"name":..,...}]}.
        static GameObject Prefab(string name, JsonNode node)
        {
            GameObject g = new GameObject(name, false);
            foreach (JsonNode c in node?["components"]?.AsArray() ?? new JsonArray())
            {
                string typeName = (string)c;
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                // As in Unity, a missing script is reported and left out.
                if (type == null || !typeof(Component).IsAssignableFrom(type)) Debug.LogWarning("Prefab " + name + ": the referenced script " + typeName + " is missing!");
                else if (type != typeof(Transform)) g.Add(type);
            }
            foreach (JsonNode child in node?["children"]?.AsArray() ?? new JsonArray())
                Prefab((string)child["name"], child).transform.SetParent(g.transform);
            return g;
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7, Android = 11, WebGLPlayer = 17
    }

    public static class Application
    {
        // Android, the TV box the game ships for: src then takes the device's paths (SDK sign-in, account
        // server, no editor shortcuts). The only Java call (TestKeyEvent on Home) meets a harmless AndroidJavaClass.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA");
                string path = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        // Ends the player loop (RunConsole returns).
        public static void Quit() { Player.quit = true; }
    }

    // Kept in <persistentDataPath>/playerprefs.json, written on every change (read again if the folder changes).
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string file;

        static Dictionary<string, int> Ints
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (ints == null || path != file) ints = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)) : new Dictionary<string, int>();
                file = path;
                return ints;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Ints.TryGetValue(key, out int v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(ints));
        }
    }

    // Reads a file path (or file:// URL) at once, and an http(s) URL on a background thread, so that isDone
    // also turns true for callers that spin on it. HttpClient takes the proxy from http_proxy / https_proxy.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool finished;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) Task.Run(() => Get(url));
            else
            {
                try { data = File.ReadAllBytes(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url); }
                catch (Exception e) { failure = e.Message; }
                finished = true;
            }
        }

        async Task Get(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.Message; }
            finished = true;
        }

        public bool isDone { get { return finished; } }
        public override bool keepWaiting { get { return !finished; } }
        public byte[] bytes { get { return finished ? data : new byte[0]; } }
        public string text { get { return finished ? TextAsset.Text(data) : ""; } }
        public string error { get { return finished ? failure : null; } }

        // Drops what was read; the request itself is HttpClient's and ends on its own.
        public void Dispose() { data = new byte[0]; }
    }
}
