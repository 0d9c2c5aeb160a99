// Stand-in for the native device plug-ins: DeviceInfo (model, OS, ARKit support) and OpenSettingsPlugin
// (camera permission, opening the Settings app), answering from host settings.
using System;
using UnityEngine;

public class DeviceInfo
{
    public static bool ARKitSupported = true;
    public static readonly DeviceInfo instance = new DeviceInfo();

    public string deviceModelName = Environment.MachineName;
    public string osName = Environment.OSVersion.Platform.ToString();
    public string osVersion = Environment.OSVersion.Version.ToString();

    public bool isARKit() { return ARKitSupported; }
}

public static class OpenSettingsPlugin
{
    public static bool CameraAccess = true;

    public static bool CanAccessCamera() { return CameraAccess; }

    public static void OpenSettingsApp() { Debug.Log("OpenSettingsApp: Settings opened"); }
}
