// Stand-in for the Unity engine's Camera and Canvas: no pixels are drawn; the camera holds its
// settings and casts view rays from its transform with a perspective projection.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // Enabled cameras active in the hierarchy, in creation order.
        public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled);

        public static Camera main => Array.Find(allCameras, c => c.CompareTag("MainCamera"));

        // Ray from the near plane through a viewport point (0..1 on x and y).
        public Ray ViewportPointToRay(Vector3 p)
        {
            float t = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * p.x - 1f) * t * aspect, (2f * p.y - 1f) * t, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * m_NearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
    }

    public class Canvas : Behaviour { }
}
