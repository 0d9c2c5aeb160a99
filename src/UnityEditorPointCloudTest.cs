/*
 * Holds settings for a point cloud test: two cameras, polygon point-count bounds, a drawing
 * switch, a ground plane and a list of touch particles. The class declares fields only.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class UnityEditorPointCloudTest : MonoBehaviour
{
    // consider elements with around this count as polygon
    private const int _MinPolygonPtCount = 8;

    private PointCloudSurf _floorSurface;
    private System.Random _random;

    [SerializeField] private Camera _releaseCamera;
    [SerializeField] private Camera _debugCamera;
    [SerializeField] private float _minPolyPt = 21;
    [SerializeField] private float _maxPolyPt = 42;
    [SerializeField] private bool _drawPolyEnabled = true;

    /// <summary>
    /// The normal points up and the plane passes through (1,0,1), so it is the plane y = 0.
    /// </summary>
    Plane _groundPlane = new Plane(new Vector3(0, 1, 0), new Vector3(1, 0, 1));

    List<PointCloudParticle> _touchParticles = new List<PointCloudParticle>();
}
