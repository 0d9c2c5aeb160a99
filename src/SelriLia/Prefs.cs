using UnityEngine;

namespace SelriLia
{
    /// <summary>
    /// The app's saved settings, kept in PlayerPrefs and saved on every write. A string never set
    /// reads as null, a bool never set as false.
    /// </summary>
    public static class Prefs
    {
        public static bool GetBoolValue(string key)
        {
            return PlayerPrefs.GetInt(key, 0) != 0;
        }

        public static void SetBoolValue(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        public static string GetStringValue(string key)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        }

        public static void SetStringValue(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
