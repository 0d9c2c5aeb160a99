/*
 * Draws debug line renderers for the camera polygon, single edges and edge connections. Each kind
 * keeps a pool of renderers that are reused by position, made only when the pool is short, and
 * disabled instead of destroyed when not needed. Every draw call returns at once while this
 * component is disabled or the config turns off debug polygons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EdgeVisualizer : MonoBehaviour
{
  [SerializeField]
  FloorTrackingConfig _config;
  public LineRenderer linePrefab;
  public LineRenderer edgeLinePrefab;
  public LineRenderer edgeConnPrefab;
  /// <summary>
  /// Pool for drawEdgeLines; entry i draws edge i.
  /// </summary>
  public List<LineRenderer> _edgeLines;
  /// <summary>
  /// Pool for drawEdgeConnectionLines; entry i draws connection i.
  /// </summary>
  public List<LineRenderer> _edgeConnLines;
  /// <summary>
  /// Keyed by the caller's slot number; EdgeHardener uses slot 0 for the camera area.
  /// </summary>
  public Dictionary<int, LineRenderer> _lines = new Dictionary<int, LineRenderer>();


  void Start()
  {
  }
  /// <summary>
  /// Genreic function drawing lines.
  /// </summary>
  /// <param name="points"></param>
  /// <param name="ind"></param>
  /// <param name="loop"></param>
  public void drawGenericLines(Vector3[] points, int ind, bool loop)
  {
    if (!this.enabled || !_config.VisualizeDebugPolygons)
    {
      return;
    }
    LineRenderer genericLine;
    if (_lines.ContainsKey(ind))
    {
      genericLine = _lines[ind];
    }
    else
    {
      // Made only for a slot not seen before, then stored below.
      genericLine = GameObject.Instantiate(linePrefab);
    }

    genericLine.positionCount = points.Length;
    // An empty array leaves positionCount at 0, which hides the line without calling SetPositions.
    if (points.Length > 0)
    {
      genericLine.SetPositions(points);
    }
    genericLine.loop = loop;
    _lines[ind] = genericLine;
  }

  public void drawEdgeLines(List<SurfEdge> edges)
  {
    if (!this.enabled || !_config.VisualizeDebugPolygons)
    {
      return;
    }
    for (int ii = 0; ii < edges.Count; ii++)
    {
      SurfEdge edge = edges[ii];
      if (ii < _edgeLines.Count)
      {
        Vector3[] lineList = new Vector3[]
        {
          edge.StartPt,
          edge.EndPt,
          edge.PerpendPt
        };
        // Re-enabled because an earlier call with fewer edges may have disabled it.
        _edgeLines[ii].enabled = true;
        _edgeLines[ii].positionCount = lineList.Length;
        // Each edge is drawn as a closed triangle of start, end and perpendicular point.
        _edgeLines[ii].loop = true;
        _edgeLines[ii].SetPositions(lineList);
      }
      else
      {
        LineRenderer l = GameObject.Instantiate(edgeLinePrefab);
        Vector3[] lineList = new Vector3[]
        {
          edge.StartPt,
          edge.EndPt,
          edge.PerpendPt
        };
        l.positionCount = lineList.Length;
        l.loop = true;
        l.SetPositions(lineList);
        _edgeLines.Add(l);
      }
    }
    // Spare renderers are hidden: with 5 pooled and 3 edges, entries 3 and 4 are disabled.
    for (int jj = edges.Count; jj < _edgeLines.Count; jj++)
    {
      _edgeLines[jj].enabled = false;
    }
  }

  public void drawEdgeConnectionLines(List<SurfEdgeConnection> edgeConns)
  {
    if (!this.enabled || !_config.VisualizeDebugPolygons)//avoid unecessary computation!
    {
      return;
    }
    for (int ii = 0; ii < edgeConns.Count; ii++)
    {
      SurfEdgeConnection edgeConn = edgeConns[ii];
      if (ii < _edgeConnLines.Count)
      {
        Vector3[] lineList = edgeConn.lineList();
        _edgeConnLines[ii].enabled = true;
        _edgeConnLines[ii].positionCount = lineList.Length;
        // Connection lines are left open (loop not set) and take their points from lineList.
        _edgeConnLines[ii].SetPositions(lineList);
      }
      else
      {
        LineRenderer l = GameObject.Instantiate(edgeConnPrefab);
        Vector3[] lineList = edgeConn.lineList();
        l.positionCount = lineList.Length;
        l.SetPositions(lineList);
        _edgeConnLines.Add(l);
      }
    }
    // Spare connection renderers are hidden, as with edge lines.
    for (int jj = edgeConns.Count; jj < _edgeConnLines.Count; jj++)
    {
      _edgeConnLines[jj].enabled = false;
    }
  }
}
