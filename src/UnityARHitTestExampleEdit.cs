using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// Notes when the AR session finds a floor plane, and moves the character root to the point of a
/// found plane under a new touch.
/// </summary>
public class UnityARHitTestExampleEdit : MonoBehaviour
{
  public Transform m_HitTransform;
  // Falls back to the main camera when unset.
  [SerializeField] Camera m_Camera;

  public bool trackingFeatureFound = false;

  void OnEnable()
  {
    UnityARSessionNativeInterface.ARAnchorAddedEvent += planeFound;
  }

  void OnDisable()
  {
    UnityARSessionNativeInterface.ARAnchorAddedEvent -= planeFound;
  }

  void planeFound(ARPlaneAnchor anchor)
  {
    trackingFeatureFound = true;
  }

  void Update()
  {
    if (Input.touchCount == 0 || m_HitTransform == null)
    {
      return;
    }
    var touch = Input.GetTouch(0);
    Camera cam = m_Camera ? m_Camera : Camera.main;
    if (touch.phase != TouchPhase.Began || !cam)
    {
      return;
    }
    // Hits come nearest first.
    var hits = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest(cam, touch.position);
    if (hits.Count > 0)
    {
      m_HitTransform.position = hits[0].worldPosition;
      Debug.LogFormat("Moved character to {0}", m_HitTransform.position);
    }
  }
}
