// Plain stand-in for the Unity engine: input, time, logging, the application and JSON.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        Keypad5 = 261,
    }

    // What the host set: 0 and false otherwise.
    public static class Input
    {
        public static float GetAxisRaw(string axisName) => Engine.axes.TryGetValue(axisName, out float value) ? value : 0;

        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.time;
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        // The host sets it; the temp folder until then.
        public static string persistentDataPath { get; set; } = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
        public static bool isPlaying { get; set; } = true;

        public static void Quit() => Host.quit = true;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes and reads public properties and skips private fields marked
        /// SerializeField, while Unity's JsonUtility handles fields only, including those private
        /// marked ones.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
