// Stand-in for Unity's device and player services (UnityEngine): input, screen, application,
// time, log, player prefs, cache, resources and WWW downloads. What a device would give is set
// by the host through Engine and these fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxEditor, WindowsEditor, Android, IPhonePlayer, WebGLPlayer }

    public enum KeyCode { RightArrow, LeftArrow, UpArrow, DownArrow }

    public static class Input
    {
        public static bool GetKey(string name) => Engine.Keys.Contains(name);

        // Held in this frame but not in the one before.
        public static bool GetKeyDown(string name) => GetKey(name) && !Engine.KeysBefore.Contains(name);

        // The arrows are held under the names "right", "left", "up" and "down".
        public static bool GetKey(KeyCode key) => GetKey(key.ToString().Replace("Arrow", "").ToLowerInvariant());

        public static bool GetMouseButton(int button) => button == 0 && Engine.MouseDown;

        public static float GetAxis(string axisName) => Engine.Axes.GetValueOrDefault(axisName);
    }

    public static class Screen
    {
        public static int width = 1200, height = 700;
    }

    public static class Application
    {
        public static RuntimePlatform platform;
        public static int targetFrameRate;

        // Scenes are not part of this project: the level asked for is kept and logged.
        public static void LoadLevel(string name)
        {
            Engine.Level = name;
            Debug.Log("LoadLevel " + name);
        }

        // No browser hosts the player here: the script is logged.
        public static void ExternalEval(string script) => Debug.Log("ExternalEval " + script);
    }

    public static class Time
    {
        public static float deltaTime => 0.05f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log.Add(message.ToString());
            Console.WriteLine(message);
        }

        public static void LogError(object message) => Log("[error] " + message);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static string GetString(string key) => prefs.GetValueOrDefault(key) as string ?? "";

        public static void SetString(string key, string value) => prefs[key] = value;

        public static void SetInt(string key, int value) => prefs[key] = value;

        public static void DeleteAll() => prefs.Clear();

        internal static string Text() => string.Join(", ", prefs.Select(p => p.Key + "=" + p.Value));
    }

    public static class Caching
    {
        // Nothing is cached here.
        public static bool CleanCache() => true;
    }

    public static class Resources
    {
        // A Texture2D from Resources/<path>.png beside the program, its size read from the PNG header.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file))
                return null;
            byte[] png = File.ReadAllBytes(file);
            int Int(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return new Texture2D(Int(16), Int(20)) { name = Path.GetFileName(path) };
        }
    }

    // A download done when constructed, through the machine's default proxy.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text { get; } = "";
        public string error { get; }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            try
            {
                using HttpResponseMessage response = client.Send(request);
                text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
