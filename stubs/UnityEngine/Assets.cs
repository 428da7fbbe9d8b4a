// Stand-in for Unity's Application paths, PlayerPrefs and Resources (views read from .prefab text files); the engine is not available here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }

    // Kept in persistentDataPath/prefs.txt, one key per line: escaped key, tab, 'i' or 's', escaped value.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            string value = Regex.Unescape(parts[1].Substring(1));
                            values[Regex.Unescape(parts[0])] = parts[1][0] == 'i' ? int.Parse(value) : value;
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Nothing reaches the file unless Save is called, whereas Unity also writes PlayerPrefs
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => Regex.Escape(pair.Key) + "\t" + (pair.Value is int ? "i" : "s") + Regex.Escape(pair.Value.ToString())));
        }
    }

    // Loads Resources/<path>.<any ext>: .prefab gives a GameObject built from the view, .png a Sprite,
    // .wav an AudioClip, .mat a Material (or the type asked for); a missing file gives null. Cached per path.
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance;
            if (!cache.TryGetValue(key, out Object asset))
            {
                string directory = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string name = Path.GetFileName(path);
                string file = Directory.Exists(directory) ? Directory.GetFiles(directory, name + ".*").OrderBy(f => f).FirstOrDefault() : null;
                if (file != null)
                {
                    string extension = Path.GetExtension(file);
                    // When a type is given, any file of that name becomes that type, while Unity
                    // returns null when the asset it finds is of another type.
                    Type type = systemTypeInstance ?? (extension == ".png" ? typeof(Sprite) : extension == ".wav" ? typeof(AudioClip) : extension == ".mat" ? typeof(Material) : typeof(GameObject));
                    // An asset that is not a GameObject is a new instance from its parameterless
                    // constructor given only the name, rather than one loaded from the file's data
                    // as in Unity.
                    asset = type == typeof(GameObject) ? LoadView(file, name) : (Object)Activator.CreateInstance(type);
                    asset.name = name;
                }
                cache[key] = asset;
            }
            return asset;
        }

        // One object per line: PATH [Component ...] [anchor=x,y pivot=x,y pos=x,y size=w,h value=f inactive text=...].
        static GameObject LoadView(string file, string name)
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            Host.Roots.Remove(root);
            Dictionary<string, Transform> objects = new Dictionary<string, Transform> { ["."] = root.transform };
            foreach (string rawLine in File.ReadAllLines(file))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                int split = line[0] == '"' ? line.IndexOf('"', 1) + 1 : line.IndexOf(' ');
                string path = (split <= 0 ? line : line.Substring(0, split)).Trim('"'), rest = split <= 0 ? string.Empty : line.Substring(split);
                string text = null;
                int textStart = rest.IndexOf(" text=");
                if (textStart >= 0)
                {
                    text = rest.Substring(textStart + 6);
                    rest = rest.Substring(0, textStart);
                }
                if (!objects.TryGetValue(path, out Transform found))
                {
                    int slash = path.LastIndexOf('/');
                    found = new GameObject(path.Substring(slash + 1), typeof(RectTransform)).transform;
                    found.SetParent(objects[slash < 0 ? "." : path.Substring(0, slash)], false);
                    objects[path] = found;
                }
                RectTransform transform = (RectTransform)found;
                GameObject gameObject = transform.gameObject;
                bool inactive = false;
                foreach (string token in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = token.Split('=');
                    float[] numbers = pair.Length > 1 ? pair[1].Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray() : null;
                    switch (pair[0])
                    {
                        case "inactive":
                            inactive = true;
                            break;
                        case "anchor":
                            transform.anchorMin = transform.anchorMax = new Vector2(numbers[0], numbers[1]);
                            break;
                        case "pivot":
                            transform.pivot = new Vector2(numbers[0], numbers[1]);
                            break;
                        case "pos":
                            transform.anchoredPosition = new Vector2(numbers[0], numbers[1]);
                            break;
                        case "size":
                            transform.sizeDelta = new Vector2(numbers[0], numbers[1]);
                            break;
                        case "value":
                            gameObject.GetComponent<UI.Slider>().value = numbers[0];
                            break;
                        default:
                            gameObject.AddComponent(Type.GetType("UnityEngine.UI." + token) ?? Type.GetType("UnityEngine." + token) ?? throw new FormatException(file + ": unknown word " + token));
                            break;
                    }
                }
                if (text != null)
                {
                    gameObject.GetComponent<UI.Text>().text = text;
                }
                gameObject.SetActive(!inactive);
            }
            return root;
        }
    }
}
