/*
 * Represents one directed edge between two points, with coordinates rounded to three decimals, a
 * side point offset sideways from the edge, and an age counter. Callers raise the age with
 * increaseAge and check isRigid to see when it reaches the configured threshold.
 * getOutwardPosition places points on the side point's side of the midpoint. Equality and hashing
 * both use the three rounded points.
 */
using System;
using UnityEngine;

public class SurfEdge
{
    private Vector3 _startPt;
    private Vector3 _endPt;
    private Vector3 _perpendPt;
    private float _length;

    private int _edgeAge;
    private bool _hardened;

    public SurfEdge(Vector3 startPt, Vector3 endPt)
    {
        _startPt = simplifyPoint(startPt);
        _endPt = simplifyPoint(endPt);
        var diff = endPt - startPt;

        // Example: for (0,0,0)→(3,0,0) the cross product is (0,0,-3), scaled to (0,0,-1), so the
        // side point is (1.5,0,-1).
        _perpendPt = Vector3.Cross(diff, Vector3.down) / 3;
        _perpendPt = simplifyPoint((_startPt + _endPt) / 2 + _perpendPt);

        _edgeAge = 1;
        // Length is taken from the unrounded inputs.
        _length = diff.magnitude;
    }

    public Vector3 StartPt { get { return _startPt; } }
    public Vector3 EndPt { get { return  _endPt; } }

    public bool Hardened
    {
        get { return _hardened; }
        set {
            _hardened = value;
        }
    }

    public Vector3 MidPt {  get { return (_endPt + _startPt) / 2; } }
    public Vector3 PerpendPt { get { return _perpendPt; } }
    public float Length { get { return _length; } }

    #region override methods

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }

        var oth = (SurfEdge)obj;
        return _startPt.Equals(oth._startPt) && _endPt.Equals(oth._endPt) && _perpendPt.Equals(oth._perpendPt);
    }

    public override int GetHashCode()
    {
        return string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", _startPt.x, _startPt.y, _startPt.z,
            _endPt.x, _endPt.y, _endPt.z, _perpendPt.x, _perpendPt.y, _perpendPt.z).GetHashCode();
    }

    #endregion

    public void increaseAge()
    {
        _edgeAge++;
    }

    public bool isRigid()
    {
        // Age starts at 1, so a threshold of 1 makes an edge rigid at once.
        return _edgeAge >= FloorTrackingConfig.Instance().EdgeAgeOfBecoming;
    }

    public Vector3 getOutwardPosition(float distance)
    {
        Vector3 midEnd = (_endPt + _startPt) / 2;
        var perp = _perpendPt - midEnd;
        var outerInnerDiff_n = perp.normalized * distance;
        var pos = midEnd + outerInnerDiff_n;
        return pos;
    }

    // simplify to avoid noise for start and end points
    private Vector3 simplifyPoint(Vector3 pt)
    {
        pt.Set((float)Math.Round(pt.x, 3), (float)Math.Round(pt.y, 3), (float)Math.Round(pt.z, 3));
        return pt;
    }
}
