using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows a frame's points as particles coloured by type, draws finished outlines with copies of a
/// line prefab and builds a floor mesh for every shape.
/// </summary>
public class PointCloudVisualizer : MonoBehaviour
{
  public enum PCType
  {
    Default,
    Floor,
    Other
  }

  [SerializeField] FloorTrackingConfig _config;
  [SerializeField] ParticleSystem _particleSystem;
  [SerializeField] Color _defaultColor = Color.white;
  [SerializeField] Color _floorColor = Color.green;
  [SerializeField] Color _otherColor = Color.red;
  /// <summary>
  /// Builds the first shape's mesh; further shapes get copies of it.
  /// </summary>
  [SerializeField] PolyMesh _floorMesh;

  Dictionary<PCType, ParticleSystem.Particle[]> _frameParticles = new Dictionary<PCType, ParticleSystem.Particle[]>();
  List<PolyMesh> _meshes = new List<PolyMesh>();

  public void visualizePointCloud(List<PointCloudParticle> points, PCType type)
  {
    if (!_particleSystem || !_config.VisualizePointCloud)
    {
      return;
    }
    Color color = type == PCType.Floor ? _floorColor : type == PCType.Other ? _otherColor : _defaultColor;
    // The raw cloud replaces the sorted one and the other way round; floor and other points of
    // one frame show together.
    if (type == PCType.Default)
    {
      _frameParticles.Clear();
    }
    else
    {
      _frameParticles.Remove(PCType.Default);
    }
    _frameParticles[type] = points.Select(p => { p.StartColor = color; return p.getPointCloudParticle(); }).ToArray();
    var all = _frameParticles.Values.SelectMany(ps => ps).ToArray();
    _particleSystem.SetParticles(all, all.Length);
  }

  public void drawPointCloudArea(PointCloudPolygon shape, LineRenderer perimPrefab)
  {
    var pts = shape.polygonPoints();
    if (pts == null || perimPrefab == null)
    {
      return;
    }
    LineRenderer line = Instantiate(perimPrefab, transform);
    line.positionCount = pts.Length;
    line.SetPositions(PointCloudParticle.toVector3Array(pts));
    line.loop = true;
    shape._perimGO = line;
  }

  public void drawPointCloudMeshes(List<PointCloudPolygon> shapes)
  {
    if (!_floorMesh)
    {
      return;
    }
    var outlines = shapes.Select(s => s.polygonPoints())
                         .Where(pts => pts != null && pts.Length > 2)
                         .Select(pts => PointCloudParticle.toVector3Array(pts))
                         .ToList();
    if (_meshes.Count == 0)
    {
      _meshes.Add(_floorMesh);
    }
    while (_meshes.Count < outlines.Count)
    {
      _meshes.Add(Instantiate(_floorMesh, _floorMesh.transform.parent));
    }
    StartCoroutine(buildMeshes(outlines));
  }

  // A copy's Start, which runs before the next frame, gives it an empty mesh; so the meshes are
  // built a frame later. Meshes left over from more shapes are hidden.
  IEnumerator buildMeshes(List<Vector3[]> outlines)
  {
    yield return null;
    for (int i = 0; i < _meshes.Count; i++)
    {
      _meshes[i].gameObject.SetActive(i < outlines.Count);
      if (i < outlines.Count)
      {
        _meshes[i].regenerateMesh(outlines[i]);
      }
    }
  }
}
