using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// Restarts the AR session, dropping the anchors it has found.
/// </summary>
public class UnityARKitReset
{
  public void ResetScene()
  {
    Debug.Log("Resetting AR session");
    UnityARSessionNativeInterface.GetARSessionNativeInterface().ResetSession();
  }
}
