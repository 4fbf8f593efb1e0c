// Stand-in for the engine API (headless): resources, JSON, player prefs, application, debug log,
// screen capture, language and the serialization attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Russian,
        German,
        French,
        Spanish,
        Italian,
        Portuguese,
        Chinese,
        Japanese,
        Korean,
        Unknown
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Text from Resources/<path>.json or .txt next to the assembly; GameObjects from the prefabs the host registered.
    public static class Resources
    {
        public static Object Load(string path)
        {
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // For any type but GameObject this returns the text asset whatever type was asked for,
            // unlike Unity, which gives null when the asset found is not of that type.
            return systemTypeInstance == typeof(GameObject) ? Engine.GetPrefab(path) : Load(path);
        }
    }

    // Public fields only; enums as numbers; classes without a parameterless constructor are made uninitialized.
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        /// <summary>
        /// Private fields marked SerializeField are neither written nor read here, since
        /// System.Text.Json takes only public fields, unlike Unity, which serializes them.
        /// </summary>
        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (info.Properties[i].AttributeProvider is PropertyInfo)
                {
                    info.Properties.RemoveAt(i);
                }
            }
            if (!info.Type.IsValueType && info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                Type type = info.Type;
                info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _options);
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), _options);
        }
    }

    // Kept in memory and written (one key=value line each) on every change to the file named by
    // PLAYER_PREFS, else PlayerPrefs.txt in the local application data folder; read at first use.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _file;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _file = Environment.GetEnvironmentVariable("PLAYER_PREFS");
                    if (string.IsNullOrEmpty(_file))
                    {
                        _file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayerPrefs.txt");
                    }
                    _values = new Dictionary<string, string>();
                    if (File.Exists(_file))
                    {
                        foreach (string line in File.ReadAllLines(_file))
                        {
                            int separator = line.IndexOf('=');
                            if (separator > 0)
                            {
                                _values[line.Substring(0, separator)] = line.Substring(separator + 1);
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(_file));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(_file, lines);
        }
    }

    public static class Application
    {
        // The folder holding Resources/ (next to the assembly), without a trailing separator.
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        /// Only Russian or English is reported, unlike Unity, which reports the device language
        /// from its whole list.
        /// </summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;

        /// <summary>
        /// The link is only printed, not opened, unlike Unity, which hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    // The renderer is not rebuilt: a blank 1x1 PNG stands for the screenshot.
    public static class ScreenCapture
    {
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        public static void CaptureScreenshot(string filename)
        {
            string path = Path.GetFullPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
        }
    }
}

// Named by a using directive in the game's code; nothing in it is used.
namespace UnityEngine.Analytics
{
}
