using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The area of the floor plane the camera sees: the view rays through the viewport corners meet
/// the floor, and a ray that misses it or meets it farther than MaxDistM is cut at MaxDistM and
/// dropped onto the floor. Recomputed every frame.
/// </summary>
public class ARCameraPlanePolygon : MonoBehaviour
{
  static readonly Vector2[] _corners = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

  Camera _camera;
  float _height;
  List<Vector3> _camSurfPolygon = new List<Vector3>();

  public List<Vector3> CamSurfPolygon
  {
    get
    {
      return _camSurfPolygon;
    }
  }

  /// <summary>
  /// Adds the polygon to go, or retargets the one already there.
  /// </summary>
  public static ARCameraPlanePolygon Create(GameObject go, Camera camera, float height)
  {
    var poly = go.GetComponent<ARCameraPlanePolygon>();
    if (!poly)
    {
      poly = go.AddComponent<ARCameraPlanePolygon>();
    }
    poly._camera = camera;
    poly._height = height;
    poly.recompute();
    return poly;
  }

  void Update()
  {
    recompute();
  }

  void recompute()
  {
    if (!_camera)
    {
      return;
    }
    float maxDist = FloorTrackingConfig.Instance().MaxDistM;
    var floor = new Plane(Vector3.up, new Vector3(0, _height, 0));
    _camSurfPolygon.Clear();
    foreach (var corner in _corners)
    {
      Ray ray = _camera.ViewportPointToRay(new Vector3(corner.x, corner.y, 0));
      float enter;
      Vector3 pt;
      if (floor.Raycast(ray, out enter) && enter <= maxDist)
      {
        pt = ray.GetPoint(enter);
      }
      else
      {
        pt = ray.GetPoint(maxDist);
      }
      pt.y = _height;
      _camSurfPolygon.Add(pt);
    }
  }

  /// <summary>
  /// Whether pt lies inside the area, on x and z (even-odd rule).
  /// </summary>
  public bool containsPt(Vector3 pt)
  {
    bool inside = false;
    for (int i = 0, j = _camSurfPolygon.Count - 1; i < _camSurfPolygon.Count; j = i++)
    {
      Vector3 a = _camSurfPolygon[i], b = _camSurfPolygon[j];
      if ((a.z > pt.z) != (b.z > pt.z) && pt.x < (b.x - a.x) * (pt.z - a.z) / (b.z - a.z) + a.x)
      {
        inside = !inside;
      }
    }
    return inside;
  }

  public bool nearARCamera(Vector3 pt, float maxDist)
  {
    return _camera && Vector3.Distance(_camera.transform.position, pt) <= maxDist;
  }
}
