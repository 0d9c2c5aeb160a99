using System;
using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// Reports the height of every floor plane the AR session finds to the registered callbacks,
/// including planes found before a callback was added or before this was enabled.
/// </summary>
public class ARGroundPlane : MonoBehaviour
{
  Action<float> _onGroundPlane = h => { };

  public void addNewGroundPlaneEventCallback(Action<float> callback)
  {
    _onGroundPlane += callback;
    foreach (var anchor in UnityARSessionNativeInterface.GetARSessionNativeInterface().Anchors)
    {
      callback(anchor.center.y);
    }
  }

  void OnEnable()
  {
    UnityARSessionNativeInterface.ARAnchorAddedEvent += anchorAdded;
    foreach (var anchor in UnityARSessionNativeInterface.GetARSessionNativeInterface().Anchors)
    {
      _onGroundPlane(anchor.center.y);
    }
  }

  void OnDisable()
  {
    UnityARSessionNativeInterface.ARAnchorAddedEvent -= anchorAdded;
  }

  void anchorAdded(ARPlaneAnchor anchor)
  {
    Debug.LogFormat("Ground plane found at height {0:F2}", anchor.center.y);
    _onGroundPlane(anchor.center.y);
  }
}
