/*
 * Splits each AR frame's point cloud into floor points and other points once a ground height is
 * known, and turns the floor points into polygons that are merged and drawn over time. The AR
 * frame event only stores the latest cloud and sets a flag; Update consumes it on the main thread.
 * Before a floor is found, Update shows all points unsorted. Two self-restarting coroutines, timed
 * from the config, merge _surfaceShapes and draw shapes that have become Firing. The first ground
 * plane reported fixes the floor height and the band around it used to classify points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.XR.iOS;

public class PointCloudSurf : MonoBehaviour
{
  //AR stuff
  ARGroundPlane _arSurfPlane;
  ARCameraPlanePolygon _arCameraPlane;

  //SerializedFields

  [SerializeField] FloorTrackingConfig _config;

  [SerializeField] LineRenderer _surfPerimPrefab;
  [SerializeField] LineRenderer _objPerimPrefab;


  [SerializeField] EdgeHardener _edgeHardener;

  bool _surfSet = false;
  public bool FloorSet
  {
    get
    {
      return _surfSet;
    }
    set
    {
      _surfSet = value;
    }
  }


  float _surfHeight;
  public float _surfHeightUpperThresh = 0.3f;
  public float _surfHeightLowerThresh = .2f;
  /// <summary>
  /// Lift applied to floor points before they form a shape, so the shape sits 0.025 above the
  /// detected floor.
  /// </summary>
  public float _ptHeightAdjust = .025f;
  Vector2 _surfHeightRange;


  List<PointCloudPolygon> _surfaceShapes = new List<PointCloudPolygon>();
  List<PointCloudPolygon> _otherShapes = new List<PointCloudPolygon>();
  List<PointCloudParticle> _prevSurfDetectionParticles = new List<PointCloudParticle>();
  Vector3[] _PointCloudData;


  bool _frameUpdated;

  PointCloudVisualizer _visualizer;




  // Use this for initialization
  void Start () {
    UnityARSessionNativeInterface.ARFrameUpdatedEvent += ARFrameUpdated;
    _frameUpdated = false;


    _arSurfPlane = GetComponentInChildren<ARGroundPlane>();
    _arSurfPlane.addNewGroundPlaneEventCallback((float height) => { onNewGroundPlaneFound(height); });

    //get visualiser
    _visualizer = GetComponentInChildren<PointCloudVisualizer>();
    // Both loops re-read their period from the config each round, so a changed period takes effect
    // after the current wait.
    StartCoroutine(pollCombinePolygons(_config.CombinePolyPeriod));
    StartCoroutine(pollShapesToCreatePrefabs(_config.CreateShapesPeriod));


  }

    private IEnumerator pollCombinePolygons(float period)
    {
        yield return new WaitForSeconds(period);
        // With MasterEnable off, the loop keeps rescheduling itself but does no work.
        if (_config.MasterEnable)
        {
            StartCoroutine(CombinePointCloudShapes());
        }
        StartCoroutine(pollCombinePolygons(_config.CombinePolyPeriod));
    }

    private IEnumerator pollShapesToCreatePrefabs(float period)
    {
        yield return new WaitForSeconds(period);
        if (_config.MasterEnable)
        {
            foreach (var shape in _surfaceShapes)
            {
                // pollFiring draws a shape only on its first poll after it becomes Firing, so
                // repeating this loop every period draws no shape twice.
                shape.pollFiring(delegate (PointCloudPolygon s)
                {
                    _visualizer.drawPointCloudArea(s, _surfPerimPrefab);
                });
            }

            
            foreach (var shape in _otherShapes)
            {
                shape.pollFiring(delegate (PointCloudPolygon s)
                {
                    _visualizer.drawPointCloudArea(s, _objPerimPrefab);
                });
            }

            
        }
        StartCoroutine(pollShapesToCreatePrefabs(_config.CreateShapesPeriod));
    }


    /// <summary>
    /// Runs from the AR session's frame event and only stores the cloud; classification happens in
    /// Update.
    /// </summary>
    public void ARFrameUpdated(UnityARCamera camera) {

    _PointCloudData = camera.pointCloudData;
    _frameUpdated = true;


  }

  public void onNewGroundPlaneFound(float floorHeight)
  {
    // Only the first ground plane is taken; later reports are ignored while FloorSet stays true.
    if (!_surfSet)
    {
      Debug.Log("Found new ground in Surface manager");
      _surfHeight = floorHeight;
      // With the default thresholds, a floor at -1.5 gives the band (-1.7, -1.2).
      _surfHeightRange = new Vector2(_surfHeight - _surfHeightLowerThresh, _surfHeight + _surfHeightUpperThresh);
      _surfSet = true;
      _arCameraPlane = ARCameraPlanePolygon.Create(gameObject, _config.Camera, _surfHeight);

      _edgeHardener.ArSurfPlane = _arCameraPlane;

    }
  }

    public void addShapes(IEnumerable<PointCloudPolygon> newShapes)
    {
        _surfaceShapes.AddRange(newShapes);
    }




    private void sortParticle(Vector3 particlePos, List<PointCloudParticle> floorPTmp, List<PointCloudParticle> otherPTmp)
    {
        var cldPt = new PointCloudParticle(particlePos);

        if (onActiveSurface(particlePos.y))
        {
            floorPTmp.Add(cldPt);
        }
        else
        {
            otherPTmp.Add(cldPt);
        }
    }



    private void particlesToARShape(List<PointCloudParticle> particles, int minPts, float modY, List<PointCloudPolygon> shapes )
    {
        // A shape needs strictly more than minPts points; with minPts 32, at least 33 points are
        // required.
        if (particles.Count > minPts)
        {
            // When a shape is made, every particle's y is set to modY in place. These same objects
            // are passed to visualize afterwards, so floor points are also drawn at that height.
            particles.ForEach(particle => { particle.y = modY;});
            shapes.Add(new PointCloudPolygon(particles.ToArray()));
        }
    }

	// Update is called once per frame
	void Update () {

    // The flag is cleared only when a non-empty frame is processed with MasterEnable on; otherwise
    // the stored cloud stays pending for a later Update.
    if (_frameUpdated)
    {
      if (_PointCloudData != null && _PointCloudData.Length > 0)
      {
        if (_config.MasterEnable)
        { 


          if (_surfSet)
          {
            if (_prevSurfDetectionParticles.Count > 0)
            {
              _prevSurfDetectionParticles.Clear();
            }

                        //precompute arrays for better performance
            List<PointCloudParticle> floorPTmp = new List<PointCloudParticle>();
            List<PointCloudParticle> otherPTmp = new List<PointCloudParticle>();

            //sort new particles by if they are on the surface
            foreach (Vector3 cldParticle in _PointCloudData)
            {
                            sortParticle(cldParticle, floorPTmp, otherPTmp);
            }



                        //if enough points detected, create a new surface shape
            particlesToARShape(floorPTmp, _config.MinFloorPointsForPoly, _surfHeight+ _ptHeightAdjust, _surfaceShapes);

            visualize(floorPTmp, PointCloudVisualizer.PCType.Floor);

            visualize(otherPTmp, PointCloudVisualizer.PCType.Other);

          }
          else
          {
            _prevSurfDetectionParticles.Clear();

            _prevSurfDetectionParticles = new List<PointCloudParticle>();
            foreach (Vector3 p in _PointCloudData)
            {
              _prevSurfDetectionParticles.Add(new PointCloudParticle(p));
            }

            visualize(_prevSurfDetectionParticles, PointCloudVisualizer.PCType.Default);
          }

          _frameUpdated = false;
        }
      }
    }


  }

  private void visualize(List<PointCloudParticle> points, PointCloudVisualizer.PCType type)
  {
    if(_visualizer)
    {
      _visualizer.visualizePointCloud(points, type);
    }
    
  }


  /// <summary>
  /// The bounds are strict, so a point exactly on either edge of the band counts as other.
  /// </summary>
  private bool onActiveSurface(float pt)
  {
    return (_surfHeightRange.x < pt) && (pt < _surfHeightRange.y);
  }


  [ContextMenu("Combine PointCloudShapes")]
  public IEnumerator CombinePointCloudShapes()
  {
    // The merge runs at once; the yield only defers the redraw and edge aging to the next frame.
    var prevPolyCount = _surfaceShapes.Count;
    var didChangePolys = PointCloudPolygon.combinePointCloudShapes(ref _surfaceShapes, _surfHeight);
    var newPolyCount = _surfaceShapes.Count;
    yield return null;
    if (didChangePolys || newPolyCount>prevPolyCount)
    {
      UnityEngine.Debug.LogFormat("did change polys, didChange={0}, (prev,new,pass)=({1},{2},{3})", didChangePolys, prevPolyCount, newPolyCount, newPolyCount > prevPolyCount);
      _visualizer.drawPointCloudMeshes(_surfaceShapes);
    }
    else
    {
      UnityEngine.Debug.Log("did not change polys");
    }


    if(_surfaceShapes.Count > 0)
    {
        _edgeHardener.ageEdgeCache(_surfaceShapes);
    }

  }
  
}
