// Stand-in for the game engine's services: time, input, screen, application, log, saved
// preferences, JSON, resources and scene loading. Written from what the game's scripts call; the
// engine itself is not on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double _time, _unscaledTime, _fixedTime;
        static float _deltaTime, _unscaledDeltaTime;
        static bool _inFixed;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float time { get { return (float)(_inFixed ? _fixedTime : _time); } }
        public static float unscaledTime { get { return (float)_unscaledTime; } }
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static int frameCount { get; private set; }

        /// <summary>Real time of this machine's run, advanced by the frames the host runs.</summary>
        public static float realtimeSinceStartup { get { return (float)_unscaledTime; } }

        internal static void BeginFrame(float dt)
        {
            _unscaledDeltaTime = dt;
            _deltaTime = dt * timeScale;
            _unscaledTime += dt;
            _time += _deltaTime;
            frameCount++;
        }

        /// <summary>Fixed steps keep up with game time but never run ahead of it.</summary>
        internal static bool NextFixedStepDue() { return _fixedTime + fixedDeltaTime <= _time + 1e-9; }

        internal static void BeginFixed()
        {
            _inFixed = true;
            _fixedTime += fixedDeltaTime;
        }

        internal static void EndFixed() { _inFixed = false; }

        internal static void ResetClock()
        {
            _time = _unscaledTime = _fixedTime = 0;
            _deltaTime = _unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        S = 115
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Pointer and keys as the host feeds them, frame by frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        static bool _mouseDown, _mouseUp;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Always 0 in this stub, as no touches are fed, whereas Unity counts the fingers touching
        /// the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        /// <summary>
        /// Only button 0 is fed here, so any other button always reads false, while Unity reports
        /// the other mouse buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseDown; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && _mouseUp; }

        /// <summary>The host presses the pointer at a screen point for the next frame.</summary>
        public static void PressPointer(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            _mouseDown = true;
        }

        public static void ReleasePointer(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            _mouseUp = true;
        }

        public static void PressKey(KeyCode key) { _keysDown.Add(key); }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _mouseDown = false;
            _mouseUp = false;
        }

        internal static void Clear()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable numbers here, unlike Unity, whose Screen.width and Screen.height are
        /// read-only and follow the actual window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        /// <summary>
        /// Fixed answers in this stub, never the editor and always Android, whereas Unity reports
        /// where the player really runs.
        /// </summary>
        public static bool isEditor { get { return false; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// Fixed to 1.0 and writable here, whereas Unity's Application.version is read-only and
        /// comes from the player settings.
        /// </summary>
        public static string version = "1.0";
        public static string bundleIdentifier = "local.game";
        public static int targetFrameRate = -1;

        /// <summary>Ends the host's loop at the end of this frame, after OnApplicationQuit.</summary>
        public static void Quit()
        {
            Engine.Log("Application.Quit");
            Engine.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            // Only logged in this stub, whereas Unity hands the address to the system to open.
            Engine.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(Convert.ToString(message, CultureInfo.InvariantCulture)); }

        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }

        public static void LogError(object message) { Engine.LogError("Error: " + message); }

        public static void LogException(Exception exception) { Engine.LogError("Exception: " + exception); }
    }

    /// <summary>Preferences kept in a file in the save folder (GAME_SAVE_DIR, else ./save).</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store;

        public static string SaveFolder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir);
            }
        }

        public static string FilePath { get { return Path.Combine(SaveFolder, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (_store == null) Reload();
                return _store;
            }
        }

        /// <summary>Reads the file again, as a new start of the program does.</summary>
        public static void Reload()
        {
            _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            }));
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) { return Data.Ints.TryGetValue(key, out var v) ? v : defaultValue; }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue) { return Data.Strings.TryGetValue(key, out var v) ? v : defaultValue; }

        /// <summary>
        /// Each set writes the whole file at once in this stub, whereas Unity keeps changes in
        /// memory until PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }

        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value; Save(); }

        public static void DeleteKey(string key) { Remove(key); Save(); }

        public static void DeleteAll()
        {
            _store = new Store();
            Save();
        }

        static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Strings.Remove(key);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>The host registers the prefabs that the game loads by path.</summary>
        public static void Register(string path, Object asset) { _assets[path] = asset; }

        public static Object Load(string path)
        {
            if (_assets.TryGetValue(path, out var asset)) return asset;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var ext in new[] { ".txt", ".csv", ".tsv", ".json", ".bytes" })
            {
                string file = Path.Combine(folder, path + ext);
                if (File.Exists(file))
                {
                    var text = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                    _assets[path] = text;
                    return text;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame every object not kept on load goes and the scene is built again.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestSceneLoad();
        }
    }
}
