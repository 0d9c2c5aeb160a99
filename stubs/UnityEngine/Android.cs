// Stand-in for the Unity engine's AndroidJavaClass/AndroidJavaObject (the phone's Java side). It models
// only android.content.Intent (Android's constant values, setAction, putExtra, setType, createChooser),
// android.net.Uri.parse and com.unity3d.player.UnityPlayer.currentActivity, whose startActivity prints
// the intent it is given: action, type and every extra.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        const string Intent = "android.content.Intent", Uri = "android.net.Uri",
            UnityPlayer = "com.unity3d.player.UnityPlayer", Activity = "com.unity3d.player.UnityPlayerActivity";

        static readonly Dictionary<string, string> intentConstants = new Dictionary<string, string>
        {
            { "ACTION_SEND", "android.intent.action.SEND" }, { "ACTION_VIEW", "android.intent.action.VIEW" },
            { "ACTION_CHOOSER", "android.intent.action.CHOOSER" }, { "EXTRA_TEXT", "android.intent.extra.TEXT" },
            { "EXTRA_SUBJECT", "android.intent.extra.SUBJECT" }, { "EXTRA_STREAM", "android.intent.extra.STREAM" },
            { "EXTRA_INTENT", "android.intent.extra.INTENT" }, { "EXTRA_TITLE", "android.intent.extra.TITLE" },
        };

        readonly string className;
        string action, type, uri;
        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The constructor arguments are ignored, so new AndroidJavaObject(Intent, action) leaves
        /// the action unset here, unlike Unity, which passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>
        /// Any member not modelled here throws NotSupportedException, where Unity would reach the
        /// real Java member.
        /// </summary>
        Exception Unknown(string member) => new NotSupportedException($"Java member {className}.{member} is not modelled");

        public T GetStatic<T>(string fieldName)
        {
            if (className == Intent && intentConstants.TryGetValue(fieldName, out var v)) return (T)(object)v;
            if (className == UnityPlayer && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject(Activity);
            throw Unknown(fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == Uri && methodName == "parse") return (T)(object)new AndroidJavaObject(Uri) { uri = (string)args[0] };
            if (className == Intent && methodName == "createChooser")
            {
                var chooser = new AndroidJavaObject(Intent) { action = intentConstants["ACTION_CHOOSER"] };
                chooser.extras.Add(new KeyValuePair<string, object>(intentConstants["EXTRA_INTENT"], args[0]));
                chooser.extras.Add(new KeyValuePair<string, object>(intentConstants["EXTRA_TITLE"], args[1]));
                return (T)(object)chooser;
            }
            throw Unknown(methodName);
        }

        public void Call(string methodName, params object[] args) => Call<object>(methodName, args);

        // Intent setters return the intent itself, as in Java.
        public T Call<T>(string methodName, params object[] args)
        {
            if (className == Intent)
            {
                switch (methodName)
                {
                    case "setAction": action = (string)args[0]; return (T)(object)this;
                    case "setType": type = (string)args[0]; return (T)(object)this;
                    case "putExtra":
                        extras.RemoveAll(e => e.Key == (string)args[0]);
                        extras.Add(new KeyValuePair<string, object>((string)args[0], args[1]));
                        return (T)(object)this;
                }
            }
            if (className == Activity && methodName == "startActivity" && args.Length == 1 && args[0] is AndroidJavaObject intent)
            {
                var sb = new StringBuilder("startActivity:");
                intent.Describe(sb, "  ");
                Console.WriteLine(sb.ToString());
                return default;
            }
            // toString gives the parsed URI string, or else the class name, not the Java object's
            // own rendering as Unity would return it.
            if (methodName == "toString") return (T)(object)ToString();
            throw Unknown(methodName);
        }

        void Describe(StringBuilder sb, string indent)
        {
            sb.Append('\n').Append(indent).Append("action: ").Append(action ?? "(none)");
            sb.Append('\n').Append(indent).Append("type: ").Append(type ?? "(none)");
            foreach (var e in extras)
            {
                sb.Append('\n').Append(indent).Append("extra ").Append(e.Key).Append(": ");
                if (e.Value is AndroidJavaObject o && o.className == Intent) o.Describe(sb, indent + "  ");
                else sb.Append(e.Value);
            }
        }

        public override string ToString() => uri ?? className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
