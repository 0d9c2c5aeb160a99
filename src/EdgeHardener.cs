/*
 * Turns polygon perimeters into edges, ages the edges that keep coming back near and inside the AR
 * camera area, and makes the aged ones into connections for later splitting. Each ageEdgeCache
 * call rebuilds the edge cache. Each batch of newly rigid edges bumps a shared delay counter and
 * starts a coroutine if none is running. When the coroutine finishes, splitConnectedEdges smooths
 * the pending connections into _splitEdges, which getSmoothedEdges hands out to callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EdgeHardener : MonoBehaviour
{
  [SerializeField]
  FloorTrackingConfig _config;
  [SerializeField]
  float _edgeCombinationDelay = 0.8f;
  [SerializeField]
  List<SurfEdgeConnection> _surfEdgeConnections = new List<SurfEdgeConnection>();
  [SerializeField]
  List<SurfEdgeConnection> _newSurfEdgeConnections = new List<SurfEdgeConnection>();
  /// <summary>
  /// Counts the rigid-edge batches since the running coroutine began; it sets both how many waits
  /// the coroutine runs and how long each wait is.
  /// </summary>
  int _incrDelayCount = 0;
  /// <summary>
  /// Maps an edge to the cached instance that holds its age, so a fresh edge that is equal to it
  /// finds the aged one.
  /// </summary>
  Dictionary<SurfEdge, SurfEdge> _edges = new Dictionary<SurfEdge, SurfEdge>();
  /// <summary>
  /// Rigid edges already turned into connections; nothing is ever removed, so each rigid edge makes
  /// at most one connection.
  /// </summary>
  Dictionary<SurfEdge, SurfEdge> _rigidEdges = new Dictionary<SurfEdge, SurfEdge>();
  List<SurfEdge> _splitEdges = new List<SurfEdge>();

  ARCameraPlanePolygon _arCamSurfPlane;
  public ARCameraPlanePolygon ArSurfPlane
  {
    get
    {
      return _arCamSurfPlane;
    }
    set
    {
      _arCamSurfPlane = value;
    }
  }

  /// <summary>
  /// Null whenever no split coroutine is running; createSplitEdgesEvent uses this to start only one
  /// at a time.
  /// </summary>
  IEnumerator _edgeCombiningCo = null;
  public EdgeVisualizer _edgeVisualizer;

  void Start()
  {
    float b = _config.EdgeSmoothPeriod;//<-- this just makes sure this is set to an initial value in inspector
  }

  void Update()
  {
    // Redrawn every frame so the debug outline follows the camera polygon.
    drawCameraArea();
  }
  /// <summary>
  /// cache edges between updates.
  /// keep track of how often edges have been to determine
  /// if we will be using these edges to generate points of intreset for floor placement
  /// </summary>
  /// <param name="polygons"></param>
  public void ageEdgeCache(List<PointCloudPolygon> polygons)
  {
    // Edges shared by several polygons are kept once.
    Dictionary<SurfEdge, SurfEdge> currEdge = new Dictionary<SurfEdge, SurfEdge>();
    foreach (PointCloudPolygon polygon in polygons)
    {
      if (polygon != null && polygon.PerimPts != null)
      {
        Dictionary<SurfEdge, SurfEdge> newEdges = convertPolygonIntoEdges(polygon);
        foreach (KeyValuePair<SurfEdge, SurfEdge> newEdge in newEdges)
        {
          if (!currEdge.Contains(newEdge))
          {
            currEdge.Add(newEdge.Key, newEdge.Value);
          }
        }
      }
    }
    Dictionary<SurfEdge, SurfEdge> currAgedEdges = new Dictionary<SurfEdge, SurfEdge>();
    foreach (SurfEdge newEdge in currEdge.Values)
    {
      // A cached edge only keeps and grows its age while it is both near the camera and inside the
      // camera area; otherwise it is dropped and would come back later as new, with its age
      // starting over.
      if (_edges.ContainsKey(newEdge))
      {
        SurfEdge oldEdge = _edges[newEdge];
        bool edgeIsNearCam = edgeNearCameraArea(oldEdge) && edgeInsideCameraArea(oldEdge);
        if (edgeIsNearCam)
        {
          oldEdge.increaseAge();
          currAgedEdges.Add(oldEdge, oldEdge);
        }
      }
      else
      {
        // Unseen edges enter with whatever age a new SurfEdge starts at.
        currAgedEdges.Add(newEdge, newEdge);
      }
    }

    // Edges missing from this call are dropped, because the cache is replaced rather than merged.
    _edges = currAgedEdges;

    IEnumerable<SurfEdge> ageEdges = _edges.Where((e) => e.Value.isRigid()).Select((e) => e.Value);
    bool incrDelayCounter = false;
    foreach (SurfEdge edge in ageEdges)
    {
      if (!_rigidEdges.ContainsKey(edge))
      {
        _rigidEdges.Add(edge, edge);
        _newSurfEdgeConnections.Add(new SurfEdgeConnection(edge));
        incrDelayCounter = true;
      }
    }

    _newSurfEdgeConnections = SurfEdgeConnection.simplifyEdgeConnections(_newSurfEdgeConnections);
    if (incrDelayCounter)
    {
      // Pending connections are kept once each; ones merged into another chain are dropped.
      _surfEdgeConnections = _surfEdgeConnections.Where((c) => !c.isEmpty).Union(_newSurfEdgeConnections).ToList();
      // Runs only when at least one new rigid edge appeared in this call.
      createSplitEdgesEvent();
    }
    if (_edgeVisualizer)
    {
      _edgeVisualizer.drawEdgeConnectionLines(_surfEdgeConnections);
    }
  }

  [ContextMenu("Draw Camera Area")]
  public void drawCameraArea()
  {
    if (_edgeVisualizer && _arCamSurfPlane)
    {
      // Uses generic line slot 0 and loops it to close the polygon.
      _edgeVisualizer.drawGenericLines(_arCamSurfPlane.CamSurfPolygon.ToArray(), 0, true);
    }
  }

  [ContextMenu("Split Connected Edges")]
  public void splitConnectedEdges()
  {
    // Only the connections in _newSurfEdgeConnections are split; their results are appended to
    // _splitEdges, which is never cleared, and the pending list is emptied so each is split once.
    List<SurfEdge> edges = new List<SurfEdge>();
    foreach (SurfEdgeConnection edgeConn in _newSurfEdgeConnections)
    {
      List<SurfEdge> edgeList = edgeConn.getSmoothEdges(_config.EdgeMergeWidthThresh).ToList();
      edges.AddRange(edgeList);
    }
    if (_edgeVisualizer)
    {
      _edgeVisualizer.drawEdgeLines(edges);
    }
    _splitEdges.AddRange(edges);
    _newSurfEdgeConnections.Clear();
  }

  /// <summary>
  /// Returns the live list, so callers see it grow after later splits.
  /// </summary>
  public List<SurfEdge> getSmoothedEdges()
  {
    return _splitEdges;
  }

  private Dictionary<SurfEdge, SurfEdge> convertPolygonIntoEdges(PointCloudPolygon polygon)
  {
    Vector3[] perims = polygon.PerimPts.Select((perimPt) => perimPt.StartPosition).ToArray();
    Dictionary<SurfEdge, SurfEdge> result = new Dictionary<SurfEdge, SurfEdge>();

    // Starting at the last index closes the loop: for points p0,p1,p2 the edges are (p2,p0),
    // (p0,p1), (p1,p2). An empty perimeter gives no edges.
    int ii = perims.Length - 1;
    for (int jj = 0; jj < perims.Length; jj++)
    {
      SurfEdge edge = new SurfEdge(perims[ii], perims[jj]);
      if (!result.ContainsKey(edge))
      {
        result.Add(edge, edge);
      }
      ii = jj;
    }
    return result;
  }

  bool edgeInsideCameraArea(SurfEdge nbEdge)
  {
    // True when any one of the start, end or perpendicular points lies in the camera polygon.
    return _arCamSurfPlane.containsPt(nbEdge.StartPt) ||
          _arCamSurfPlane.containsPt(nbEdge.EndPt) ||
          _arCamSurfPlane.containsPt(nbEdge.PerpendPt);
  }

  bool edgeNearCameraArea(SurfEdge nbEdge)
  {
    // Only the perpendicular point is tested against MaxDistM.
    return _arCamSurfPlane.nearARCamera(nbEdge.PerpendPt, _config.MaxDistM);
  }

  void createSplitEdgesEvent()
  {
    // Every call counts, even while a coroutine runs, which lengthens that run.
    _incrDelayCount++;
    if (_edgeCombiningCo == null)
    {
      Debug.Log("starting edge spliting");
      _edgeCombiningCo = SplitEdgesEvent(_edgeCombinationDelay);
      StartCoroutine(_edgeCombiningCo);
    }
  }

  IEnumerator SplitEdgesEvent(float waitForSeconds)
  {
    int ii = 0;
    Debug.Log("SplitEdgeEvent Begins!");
    while (ii < _incrDelayCount)
    {
      Debug.LogFormat("SplitEdge delay count {0}", ii);
      // The loop bound is re-read on each pass, and each wait is delay times sqrt(0.5) to the
      // power of the count; with 0.8 s, a count of 1 waits 0.57 s once and a count of 2 waits 0.4
      // s twice.
      yield return new WaitForSeconds(waitForSeconds * Mathf.Pow(Mathf.Sqrt(0.5f), _incrDelayCount));//gets smaller over time.
      ii++;
    }
    // Cleared before splitting so the next rigid edge can start a new coroutine.
    _edgeCombiningCo = null;
    _incrDelayCount = 0;
    if (_surfEdgeConnections.Count > 0 && _config.MasterEnable)
    {
      splitConnectedEdges();
    }
  }
}
