// Stand-in for the Unity engine's PlayerPrefs (in memory, Save writes playerprefs.json) and JsonUtility (System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store data;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Read back from the file at first use after start or Engine.Reset.
        static Store D
        {
            get
            {
                if (data != null) return data;
                try { if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options); }
                catch (Exception e) { Debug.LogException(e); }
                return data ??= new Store();
            }
        }

        internal static void Drop() => data = null;

        public static void SetInt(string key, int value) { DeleteKey(key); D.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); D.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); D.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => D.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key);
        public static void DeleteKey(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
        /// <summary>
        /// Prefs reach the file only through this call, whereas Unity also writes them out when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(D, options));
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indent) => new JsonSerializerOptions
        {
            WriteIndented = indent,
            IndentSize = 4,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Contract } },
        };

        // Objects are written as their public and [SerializeField] fields; null strings, arrays and lists as "" and [].
        static void Contract(JsonTypeInfo ti)
        {
            // Fields whose class lacks [Serializable] are still written here. Dictionary fields
            // are written too, through System.Text.Json's own handling. Unity's serializer leaves
            // out both.
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            ti.Properties.Clear();
            for (var t = ti.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        || typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => f.GetValue(o) ?? Serial.Default(f.FieldType, 0);
                    p.Set = (o, v) => f.SetValue(o, v);
                    ti.Properties.Add(p);
                }
            if (ti.CreateObject == null && !ti.Type.IsValueType && !ti.Type.IsAbstract) ti.CreateObject = () => Serial.New(ti.Type);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, plain);
    }
}
