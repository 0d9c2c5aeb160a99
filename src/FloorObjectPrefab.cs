using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class FloorObjectPrefab
{
  /// <summary>
  /// A limit of zero means unlimited placements.
  /// </summary>
  private const int NO_LIMIT = 0;
  public string _name;
  public GameObject _floorPrefab;
  public int _limit;
  public bool _scalingEnabled;

  public float _requiredLengthSpace = 1.0f;//meters
  public float _inwardDistanceLength = 0.5f;
  public float _weight = 1.0f;
  int _placeCount = 0;
  float _currentScaleFactor = 1.0f;
  System.Random _random = new System.Random();

  /// <summary>
  /// Grows with the square root of the current scale above 1, e.g. 1 m at scale 1.44 gives 1.2 m;
  /// scales below 1 leave it unchanged.
  /// </summary>
  public float RequiredLengthSpace
  {
    get
    {
      return _requiredLengthSpace * Mathf.Pow(Mathf.Max(1.0f, _currentScaleFactor), 0.5f);
    }
    set
    {
      _requiredLengthSpace = value;
    }
  }

  public static List<GameObject> CreateObjects(List<GameObject> existingObjects, List<FloorObjectPrefab> floorObjectPrefabs, SurfEdge edge, Camera mainCamera, Transform floorObjectParent)
  {
    List<GameObject> gameObjects = new List<GameObject>();
    float requireSize = 0;
    foreach (FloorObjectPrefab floorObjectPrefab in floorObjectPrefabs)
    {
      requireSize += floorObjectPrefab.RequiredLengthSpace;
    }
    //adjust in case there is still a large amount length units in the edge that still havent been used
    //lets attempt to increment evenly amongst each prefab ...
    float adjSize = (edge.Length - requireSize) / floorObjectPrefabs.Count;
    Vector3 startPt = edge.StartPt;
    Vector3 normEdge = (edge.EndPt - edge.StartPt).normalized;
    foreach (FloorObjectPrefab floorObjectPrefab in floorObjectPrefabs)
    {
      float size = floorObjectPrefab.RequiredLengthSpace + adjSize;
      Vector3 endPt = normEdge * size + startPt;
      SurfEdge currEdge = new SurfEdge(startPt, endPt);

      bool createNewObject = true;
      if (createNewObject)
      {
        gameObjects.Add(floorObjectPrefab.CreateObject(currEdge, mainCamera, floorObjectParent));
      }
      else
      {
        floorObjectPrefab._placeCount--;
      }
      // Each prefab's segment starts where the previous ended, laying them end to end from
      // StartPt.
      startPt = endPt;
    }
    return gameObjects;
  }

  public FloorObjectPrefab()
  {
    getNextScaledSize();
  }

  public GameObject CreateObject(SurfEdge edge, Camera mainCamera, Transform floorObjectParent)
  {
    GameObject go = GameObject.Instantiate(_floorPrefab, floorObjectParent);
    // The offset scales with the object so larger instances sit proportionally further.
    Vector3 pt = edge.getOutwardPosition(_inwardDistanceLength * _currentScaleFactor);
    Vector3 ls = go.transform.localScale;
    go.transform.localScale = new Vector3(
      ls.x * _currentScaleFactor,
      ls.y * _currentScaleFactor,
      ls.z * _currentScaleFactor);
    go.transform.position = pt;
    //select next current scale up
    getNextScaledSize();
    //code from here 
    //https://forum.unity.com/threads/make-upright-object-always-face-player-but-only-on-y.397250/
    Vector3 objToLook = edge.MidPt;
    // Unscaled prefabs face the camera turned only about the vertical axis; scaled ones face the
    // edge midpoint.
    if (!_scalingEnabled)
    {
      Vector3 camPos = mainCamera.transform.position;
      camPos.y = pt.y;
      objToLook = camPos;
    }
    go.transform.LookAt(objToLook, Vector3.up);
    //make sure go sits flat on surface
    pt.y += go.transform.lossyScale.y / 2.0f;
    go.transform.position = pt;

    // The count was already raised when the prefab was picked for this edge.
    return go;
  }

  public void incrementPlaceCount()
  {
    _placeCount++;
  }

  public bool available()
  {
    return (_limit > _placeCount) || _limit == NO_LIMIT;
  }

  public float placementScore()
  {
    //the effect of scaling is nice at getting the score to be larger or smaller
    float currObjectSpace = _weight * _currentScaleFactor * RequiredLengthSpace;
    // Each placement divides the score by 1.2, e.g. 1.0 after two placements becomes about 0.69.
    float postScore = currObjectSpace / (Mathf.Pow(1.2f, _placeCount));
    return postScore;
  }

  private void getNextScaledSize()
  {
    // When scaling is on, scale is uniform in [0.9, 1.5); otherwise always 1.
    double min = 0.9;
    double max = 1.5;
    _currentScaleFactor = 1.0f;
    if (_scalingEnabled)
      _currentScaleFactor = (float)((max - min) * _random.NextDouble() + min);
  }
}
