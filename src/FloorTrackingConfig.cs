/*
 * Holds floor-tracking tuning values and switches set in the Inspector, and puts the last awakened
 * instance in a static field. ToggleMasterEnable flips the master switch, updates the toggle
 * button's animator and notifies listeners.
 */
using UnityEngine;

public class FloorTrackingConfig : MonoBehaviour
{
  public delegate void ToggleEnable(bool enabled);

  [SerializeField]
  Camera _camera;
  [SerializeField]
  Animator toggleButton;
  [SerializeField]
  public event ToggleEnable _OnToggle;
  [SerializeField]
  bool _masterEnable = true;
  [SerializeField]
  bool _visualizeDebugPolygons = false;
  [SerializeField]
  bool _visualizePointCloud = false;
  [SerializeField]
  int _minFloorPointsForPoly = 16;
  /// <summary>
  /// Placement keeps candidates scoring above this fraction of the best score.
  /// </summary>
  [SerializeField]
  float _minScoreFloorRatio = 0.25f;
  [SerializeField]
  float _edgeMergeWidthThresh = 0.5f;//centimeters (some variance in google-arcore depth estimation)
  [SerializeField]
  float _createShapesPeriod = 0.5f;
  [SerializeField]
  float _combinePolyPeriod = 0.4f;
  [SerializeField]
  int _edgeAgeOfBecoming = 8;
  /// <summary>
  /// Largest distance at which an edge still counts as near the camera.
  /// </summary>
  [SerializeField]
  float _maxDistM = 8f;//arcore point cloud farthest distance
  [SerializeField]
  float _edgeSmoothPeriod = 0.4f;
  [SerializeField]
  float _pushStatueBackDistance = 50f;

  /// <summary>
  /// Null until some Awake runs; with several instances, the last one to wake wins.
  /// </summary>
  static FloorTrackingConfig _instance;

  public static FloorTrackingConfig Instance()
  {
    return _instance;
  }

  void Awake()
  {
    _instance = this;
    if (_camera == null)
    {
      // A missing camera only logs a warning, but toggleButton is used without a check and must be
      // assigned.
      Debug.LogWarning("Camera has not been set!");
    }
    // Syncs the animator's "active" flag with the starting state.
    toggleButton.SetBool("active", MasterEnable);
  }

  public float EdgeMergeWidthThresh
  {
    get
    {
      return _edgeMergeWidthThresh;
    }
    set
    {
      // Setting 0.5 logs "EdgeMergeWidthThresh (New Value)=0.50".
      Debug.LogFormat("EdgeMergeWidthThresh (New Value)={0:F2}", value);
      _edgeMergeWidthThresh = value;
    }
  }

  public int EdgeAgeOfBecoming
  {
    get
    {
      return _edgeAgeOfBecoming;
    }
    set
    {
      // F2 on an int still prints decimals: 8 logs as "8.00".
      Debug.LogFormat("EdgeAgeOfBecoming (New Value)={0:F2}", value);
      _edgeAgeOfBecoming = value;
    }
  }

  public float MaxDistM
  {
    get
    {
      return _maxDistM;
    }
    set
    {
      Debug.LogFormat("MaxDistM (New Value)={0:F2}", value);
      _maxDistM = value;
    }
  }

  /// <summary>
  /// EdgeHardener reads this once in Start.
  /// </summary>
  public float EdgeSmoothPeriod
  {
    get
    {
      return _edgeSmoothPeriod;
    }
    set
    {
      Debug.LogFormat("EdgeSmoothPeriod (New Value)={0:F2}", value);
      _edgeSmoothPeriod = value;
    }
  }

  public float CreateShapesPeriod
  {
    get
    {
      return _createShapesPeriod;
    }
    set
    {
      Debug.LogFormat("CreateShapesPeriod (New Value)={0:F2}", value);
      _createShapesPeriod = value;
    }
  }

  public float CombinePolyPeriod
  {
    get
    {
      return _combinePolyPeriod;
    }
    set
    {
      Debug.LogFormat("CombinePolyPeriod (New Value)={0:F2}", value);
      _combinePolyPeriod = value;
    }
  }

  public float MinScoreFloorRatio
  {
    get
    {
      return _minScoreFloorRatio;
    }
    set
    {
      _minScoreFloorRatio = value;
    }
  }

  /// <summary>
  /// Used for prefab orientation when scaling is off.
  /// </summary>
  public Camera Camera
  {
    get
    {
      return _camera;
    }
    set
    {
      _camera = value;
    }
  }

  public int MinFloorPointsForPoly
  {
    get
    {
      return _minFloorPointsForPoly;
    }
    set
    {
      _minFloorPointsForPoly = value;
    }
  }

  public bool VisualizePointCloud
  {
    get
    {
      return _visualizePointCloud;
    }
    set
    {
      _visualizePointCloud = value;
    }
  }

  /// <summary>
  /// Gates every draw in EdgeVisualizer.
  /// </summary>
  public bool VisualizeDebugPolygons
  {
    get
    {
      return _visualizeDebugPolygons;
    }
    set
    {
      _visualizeDebugPolygons = value;
    }
  }

  /// <summary>
  /// Setting this directly neither updates the animator nor raises the toggle event; only
  /// ToggleMasterEnable does both.
  /// </summary>
  public bool MasterEnable
  {
    get
    {
      return _masterEnable;
    }
    set
    {
      _masterEnable = value;
    }
  }

  public float PushStatueBackDistance
  {
    get
    {
      return _pushStatueBackDistance;
    }
    set
    {
      _pushStatueBackDistance = value;
    }
  }

  public void ToggleMasterEnable()
  {
    // The flag flips first so that the animator and the listeners both see the new value.
    MasterEnable = !MasterEnable;
    toggleButton.SetBool("active", MasterEnable);
    // Raises the event with the new state, only when someone listens.
    _OnToggle?.Invoke(MasterEnable);
  }
}
