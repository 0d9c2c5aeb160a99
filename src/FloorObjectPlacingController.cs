/*
 * Places floor prefabs along the smoothed edges that EdgeHardener gives out. Each frame, every
 * edge not yet handled gets a greedy pick of prefabs that fit its length, and the picks are
 * instantiated along it. Each edge is handled once, whether or not anything fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorObjectPlacingController : MonoBehaviour
{
  [SerializeField]
  FloorTrackingConfig _config;
  [SerializeField]
  Transform _floorObjectParent;
  [SerializeField]
  List<FloorObjectPrefab> _floorObjects = new List<FloorObjectPrefab>();
  [SerializeField]
  EdgeHardener _edgeController;
  List<GameObject> _floorObsPlaced = new List<GameObject>();
  /// <summary>
  /// Edges already handled; it relies on SurfEdge equality.
  /// </summary>
  HashSet<SurfEdge> _queriedEdges = new HashSet<SurfEdge>();
  void Start()
  {
    // All Editor references must be set and enabled, or the component disables itself.
    bool valid = _floorObjects != null && _floorObjects.Count > 0 &&
                 _config != null && _config.enabled &&
                 _edgeController != null && _edgeController.enabled &&
                 _floorObjectParent != null;
    if (!valid)
    {
      Debug.LogWarning("FloorObjectPlacingController missing Editor-set values, disabling");
      this.enabled = false;
    }
    else
    {
      // Sorted largest required length first.
      _floorObjects.Sort((fObjX, fObjY) => fObjY.RequiredLengthSpace.CompareTo(fObjX.RequiredLengthSpace));
    }
  }

  void Update()
  {
    List<SurfEdge> edges = _edgeController.getSmoothedEdges();
    foreach (SurfEdge edge in edges)
    {
      if (!_queriedEdges.Contains(edge))
      {
        List<FloorObjectPrefab> foundObjs = null;
        GetFloorObjectPrefabs(edge.Length, _floorObjects, out foundObjs);
        // foundObjs is never null, since the out parameter is always assigned.
        if (foundObjs.Count > 0)
        {
          List<GameObject> newObjs = FloorObjectPrefab.CreateObjects(_floorObsPlaced, foundObjs, edge, _config.Camera, _floorObjectParent);
          _floorObsPlaced.AddRange(newObjs);
        }
        _queriedEdges.Add(edge);
      }
    }
  }
  /// <summary>
  /// Recursive: picks one prefab, cuts the space by its length and repeats until nothing fits. Fit
  /// is strict, so a 3 m edge takes 1 m objects only twice (3 to 2 to 1, and 1 &lt; 1 fails). The
  /// result lists later picks first.
  /// </summary>
  public void GetFloorObjectPrefabs(float availSpace, List<FloorObjectPrefab> floorObjects, out List<FloorObjectPrefab> foundObjects)
  {
    foundObjects = new List<FloorObjectPrefab>();
    List<FloorObjectPrefab> unPlacedObjs = new List<FloorObjectPrefab>();
    foreach (FloorObjectPrefab floorObject in floorObjects)
    {
      if (floorObject.available() && floorObject.RequiredLengthSpace < availSpace)
      {
        unPlacedObjs.Add(floorObject);
      }
    }
    FloorObjectPrefab greedyBestFloorObject = null;
    int greedyI = 0;
    if (unPlacedObjs.Count > 0)
    {
      float currMaxScore = unPlacedObjs.Max(x => x.placementScore());
      // Threshold is the best score times MinScoreFloorRatio.
      float idealMinScore = currMaxScore * _config.MinScoreFloorRatio;
      int ii = 0;
      greedyBestFloorObject = unPlacedObjs[0];
      foreach (FloorObjectPrefab floorObject in unPlacedObjs)
      {
        // The pick starts as the first candidate and is replaced by any candidate that scores
        // lower than the pick but above the threshold. Scores 4, 2, 1 with ratio 0.25 give a
        // threshold of 1; 2 replaces 4, and 1 is not above 1, so 2 is picked.
        bool scoreHighEnough = floorObject.placementScore() > idealMinScore;
        //try and get at least one that cond is true.
        if ((greedyBestFloorObject == null && scoreHighEnough) ||
            (greedyBestFloorObject.placementScore() > floorObject.placementScore() && scoreHighEnough))
        {
          greedyBestFloorObject = floorObject;
          greedyI = ii;
        }
        ii++;
      }
    }
    if (greedyBestFloorObject != null)
    {
      // Raising the count before recursing lowers this prefab's score and may use up its limit for
      // the next pick.
      greedyBestFloorObject.incrementPlaceCount();
      unPlacedObjs[greedyI] = greedyBestFloorObject;
      GetFloorObjectPrefabs(availSpace - greedyBestFloorObject.RequiredLengthSpace, unPlacedObjs, out foundObjects);
      foundObjects.Add(greedyBestFloorObject);
    }
  }
}
