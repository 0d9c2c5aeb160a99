/*
 * Fills three UI text labels once at startup with the device model, the OS name joined directly to
 * its version with no separator, and the ARKit check result.
 */
using UnityEngine;
using TMPro;

public class DeviceStatus : MonoBehaviour
{
  [SerializeField] TextMeshProUGUI device;
  [SerializeField] TextMeshProUGUI os;
  [SerializeField] TextMeshProUGUI arkit;

  void Start()
  {
    device.text = DeviceInfo.instance.deviceModelName;
    os.text = DeviceInfo.instance.osName + DeviceInfo.instance.osVersion;
    arkit.text = DeviceInfo.instance.isARKit().ToString();
  }

  void Update()
  {
  }
}
