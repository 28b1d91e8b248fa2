// Stand-in for Unity's small services and value types: Input, KeyCode, Screen, Application, PlayerPrefs, Debug, JsonUtility, Color, Color32, Vector2, Vector3, Rect, Resolution, Font, Sprite, Texture2D.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using LitJson;
using UnityHost;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Both this and GetKey answer from the same set, so a key reads as pressed on every call
        /// until Clear. In Unity, GetKeyDown is true only in the frame the key went down, while
        /// GetKey stays true while it is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            down.Add(key);
        }

        internal static void Clear()
        {
            down.Clear();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static bool fullScreen { get; set; }

        /// <summary>
        /// Always gives 1920 by 1080, whatever SetResolution was given; Unity reports the monitor's
        /// current mode.
        /// </summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, false);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }

        /// <summary>
        /// Only prints the URL, while Unity hands it to the system, which opens it in a browser or
        /// other handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.Print("open: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Print(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Host.Print("error: " + message);
        }
    }

    // Kept as JSON in PlayerPrefs.json in persistentDataPath, read on first use, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                {
                    data = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        JsonData json = JsonMapper.ToObject(File.ReadAllText(FilePath));
                        foreach (string key in json.Keys)
                        {
                            JsonData v = json[key];
                            if (v.IsInt)
                            {
                                data[key] = (int)v;
                            }
                            else if (v.IsLong)
                            {
                                data[key] = (int)(long)v;
                            }
                            else
                            {
                                data[key] = (string)v;
                            }
                        }
                    }
                }
                return data;
            }
        }

        internal static void Drop()
        {
            data = null;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonMapper.ToJson(Data));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Data.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        /// <summary>
        /// Writes the whole file on each call, and SetString does the same. Unity keeps the change
        /// in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Data.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data[key] = value ?? "";
            Save();
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }
    }

    // Hands the parsing on to LitJson and sets the public and [SerializeField] fields by reflection.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object target = Activator.CreateInstance(typeof(T), true);
            Fill(target, JsonMapper.ToObject(json));
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Fill(objectToOverwrite, JsonMapper.ToObject(json));
        }

        static void Fill(object target, JsonData data)
        {
            if (data == null || !data.IsObject)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !data.Keys.Contains(f.Name))
                    {
                        continue;
                    }
                    JsonData v = data[f.Name];
                    object value;
                    if (v == null)
                    {
                        if (!f.FieldType.IsValueType)
                        {
                            f.SetValue(target, null);
                        }
                    }
                    else if (TryConvert(v, f.FieldType, f.GetValue(target), out value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static bool TryConvert(JsonData v, Type type, object existing, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                if (v.IsObject || v.IsArray)
                {
                    return false;
                }
                value = v.IsString ? (string)v : v.IsBoolean ? ((bool)v ? "true" : "false") : v.ToString();
                return true;
            }
            if (type == typeof(bool))
            {
                bool b;
                if (v.IsBoolean)
                {
                    value = (bool)v;
                }
                else if (v.IsInt || v.IsLong)
                {
                    value = v.ToString() != "0";
                }
                else if (v.IsString && bool.TryParse((string)v, out b))
                {
                    value = b;
                }
                return value != null;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                double d;
                if (v.IsString && type.IsEnum && Enum.IsDefined(type, (string)v))
                {
                    value = Enum.Parse(type, (string)v);
                    return true;
                }
                if (v.IsInt)
                {
                    d = (int)v;
                }
                else if (v.IsLong)
                {
                    d = (long)v;
                }
                else if (v.IsDouble)
                {
                    d = (double)v;
                }
                else if (!v.IsString || !double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return false;
                }
                if (type.IsEnum)
                {
                    value = Enum.ToObject(type, (long)d);
                }
                else
                {
                    value = Convert.ChangeType(type == typeof(float) || type == typeof(double) ? d : Math.Truncate(d), type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (!v.IsArray)
                {
                    return false;
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < v.Count; i++)
                {
                    object item;
                    if (v[i] == null || !TryConvert(v[i], element, null, out item))
                    {
                        item = element.IsValueType ? Activator.CreateInstance(element) : null;
                    }
                    list.Add(item);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
                else
                {
                    value = list;
                }
                return true;
            }
            if (!v.IsObject || type == typeof(object) || type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return false;
            }
            value = existing ?? Activator.CreateInstance(type, true);
            Fill(value, v);
            return true;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        /// <summary>
        /// Each channel is scaled and rounded with no clamping, so a channel below 0 or above 1
        /// does not saturate as it does in Unity, which clamps to 0..1 first.
        /// </summary>
        public static implicit operator Color32(Color c)
        {
            return new Color32((byte)Math.Round(c.r * 255f), (byte)Math.Round(c.g * 255f), (byte)Math.Round(c.b * 255f), (byte)Math.Round(c.a * 255f));
        }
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

        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator *(Vector3 v, float d)
        {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }

        public static Vector3 operator *(float d, Vector3 v)
        {
            return v * d;
        }

    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; set; }

        public float height { get; set; }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Texture2D : Object
    {
        byte[] png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        // Reads the size from the PNG's IHDR chunk and keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            png = data;
            return true;
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Returns the bytes last given to LoadImage unchanged, or an empty array if none were
        /// given. Unity encodes the texture's current pixels instead.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return png ?? Array.Empty<byte>();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored, and only the texture and the rect are stored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
