// Stand-in for the Unity engine: the runtime services, assets and components that src/ calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    // Keeps its state only: sound output is a device and is not rebuilt.
    public class AudioSource : Behaviour
    {
        float startedAt;

        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }
        // Seconds since the clip was last started.
        public float time => isPlaying ? Engine.time - startedAt : 0;

        public void Play()
        {
            isPlaying = true;
            startedAt = Engine.time;
        }

        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    // Kept in a plain text file, a line a key: "int KEY VALUE" or "string KEY VALUE".
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string[] parts in File.ReadAllLines(path).Select(line => line.Split(' ', 3)).Where(parts => parts.Length == 3))
                values[parts[1]] = parts[0] == "int" ? int.Parse(parts[2]) : parts[2];
        }

        static void Save() =>
            File.WriteAllLines(file, values.Select(v => (v.Value is int ? "int " : "string ") + v.Key + " " + v.Value));

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key) => values.TryGetValue(key, out object value) && value is int i ? i : 0;

        public static string GetString(string key) => values.TryGetValue(key, out object value) && value is string s ? s : "";

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }
    }

    public static class Resources
    {
        // The file of that name, whatever its extension, from Resources beside the build output.
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            string found = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            return found == null ? null : new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(found) };
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        // True only in the frame in which the host delivered the key.
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // Never returns max.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum SystemLanguage
    {
        English,
        German,
        French,
        Spanish,
        Portuguese,
        Italian,
        Russian,
        Slovak,
        Unknown
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;

        // The English name of the machine's UI language.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    // Java classes exist on Android only: off it, as here, creating one throws.
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException("not on Android");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw new NotSupportedException("not on Android: " + className);

        public T CallStatic<T>(string methodName, params object[] args) => throw new NotSupportedException("not on Android");

        public T GetStatic<T>(string fieldName) => throw new NotSupportedException("not on Android");
    }
}
