// Stand-in for the Unity engine's Input (mouse, touches, location service), fed by the host.
using System;

namespace UnityEngine
{
    public static class Input
    {
        static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static LocationService location { get; } = new LocationService();

        // Host feeds: they hold until the host changes them.
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];

        internal static void Reset()
        {
            touches = new Touch[0];
            mousePosition = Vector3.zero;
            location.Clear();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        internal float lat, lon;
        internal double time;
        public float latitude => lat;
        public float longitude => lon;
        public double timestamp => time;
    }

    public class LocationService
    {
        public bool isEnabledByUser { get; private set; } = true;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        // The service initializes until it has a fix.
        public void Start() => status = !isEnabledByUser ? LocationServiceStatus.Failed
            : lastData.time > 0 ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
        public void Stop() => status = LocationServiceStatus.Stopped;

        // Host feeds. The timestamp counts seconds of the run and always increases.
        public void SetEnabledByUser(bool enabled) => isEnabledByUser = enabled;
        public void SetLocation(float latitude, float longitude)
        {
            // The timestamp here counts seconds since the run began, while Unity's
            // LocationInfo.timestamp counts seconds since 1970.
            lastData = new LocationInfo { lat = latitude, lon = longitude, time = Math.Max(Time.timeAsDouble, lastData.time + 0.001) };
            if (status == LocationServiceStatus.Initializing) status = LocationServiceStatus.Running;
        }

        internal void Clear()
        {
            isEnabledByUser = true;
            status = LocationServiceStatus.Stopped;
            lastData = default;
        }
    }
}
