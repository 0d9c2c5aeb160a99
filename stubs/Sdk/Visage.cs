// Stand-in for the Visage face-tracking SDK: the tracker and the native feature-point query answer from
// face feature points the host feeds in.
using System.Collections.Generic;
using UnityEngine;

public enum TrackStatus { Off, Ok, Recovering, Init }

public class VisageTracker : MonoBehaviour
{
    bool backCamera;

    public TrackStatus TrackerStatus { get { return VisageTrackerNative.HasFeaturePoints ? TrackStatus.Ok : TrackStatus.Off; } }

    public void ToggleCam()
    {
        backCamera = !backCamera;
        Debug.Log("VisageTracker: " + (backCamera ? "back" : "front") + " camera");
    }
}

public static class VisageTrackerNative
{
    static readonly Dictionary<(int, int), Vector3> points = new Dictionary<(int, int), Vector3>();

    internal static bool HasFeaturePoints { get { return points.Count > 0; } }

    // Fills 3 floats per requested (group, index) point, in order; false when one is not being tracked.
    public static bool _getFeaturePoints3DRel(int number, int[] groups, int[] indices, float[] positions)
    {
        for (int i = 0; i < number; i++)
        {
            if (!points.TryGetValue((groups[i], indices[i]), out Vector3 p)) return false;
            positions[3 * i] = p.x; positions[3 * i + 1] = p.y; positions[3 * i + 2] = p.z;
        }
        return true;
    }

    // Host feeds.
    public static void SetFeaturePoint(int group, int index, Vector3 p) { points[(group, index)] = p; }
    public static void ClearFeaturePoints() { points.Clear(); }
}
