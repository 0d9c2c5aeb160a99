// Stand-in for the ARKit plug-in (UnityEngine.XR.iOS): one session that keeps the floor plane anchors found
// and the frames' point clouds, both fed by the host, and hit-tests screen points against those planes.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public delegate void ARFrameUpdate(UnityARCamera camera);

    public class UnityARCamera { public Vector3[] pointCloudData; }

    public class ARPlaneAnchor { public string identifier; public Vector3 center; }

    public struct ARHitTestResult { public Vector3 worldPosition; public float distance; }

    public class UnityARSessionNativeInterface
    {
        public static event ARFrameUpdate ARFrameUpdatedEvent;
        public static event Action<ARPlaneAnchor> ARAnchorAddedEvent;

        static readonly UnityARSessionNativeInterface session = new UnityARSessionNativeInterface();
        readonly List<ARPlaneAnchor> anchors = new List<ARPlaneAnchor>();
        int anchorCount;

        public static UnityARSessionNativeInterface GetARSessionNativeInterface() { return session; }

        public IList<ARPlaneAnchor> Anchors { get { return anchors.AsReadOnly(); } }

        public void ResetSession() { anchors.Clear(); }

        // The ray from the camera through the screen point against each anchor's horizontal plane, nearest first.
        public List<ARHitTestResult> HitTest(Camera camera, Vector2 screenPoint)
        {
            Ray ray = camera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
            var hits = new List<ARHitTestResult>();
            foreach (var anchor in anchors)
            {
                if (Mathf.Abs(ray.direction.y) < 1e-6f) continue;
                float t = (anchor.center.y - ray.origin.y) / ray.direction.y;
                if (t < 0f) continue;
                Vector3 p = ray.GetPoint(t);
                hits.Add(new ARHitTestResult { worldPosition = p, distance = Vector3.Distance(camera.transform.position, p) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Host feeds: a floor plane found at a height, and one frame's point cloud.
        public static void AddFloorPlane(float height)
        {
            var anchor = new ARPlaneAnchor { identifier = "plane" + (++session.anchorCount), center = new Vector3(0f, height, 0f) };
            session.anchors.Add(anchor);
            ARAnchorAddedEvent?.Invoke(anchor);
        }

        public static void PushPointCloud(Vector3[] points)
        {
            ARFrameUpdatedEvent?.Invoke(new UnityARCamera { pointCloudData = points });
        }
    }
}
