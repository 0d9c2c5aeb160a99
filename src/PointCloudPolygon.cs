/*
 * Represents a flat shape on the x–z plane that is built from point-cloud particles and merged
 * with other shapes through Clipper. The particle constructor computes the outline on a new
 * thread, which moves the shape from Computing to Sterile. combinePointCloudShapes then either
 * promotes Sterile shapes to Firing or replaces every ready shape with new Firing shapes made from
 * the union. pollFiring runs a callback once for a Firing shape and marks it Done. Clipper works
 * on integer points, so positions are scaled by ptScale on the way in and divided back on the way
 * out.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using ClipperLib;
using System;
using System.Linq;
using UnityEngine;

public class PointCloudPolygon
{
    private List<PointCloudParticle> _perimPts;
    private List<IntPoint> _clipPts;

    /// <summary>
    /// Fixed-point scale: a coordinate of 0.5 becomes 512, and detail finer than 1/1024 is
    /// truncated.
    /// </summary>
    private const int ptScale = 1024;
    private ComputingPoly _computeState;
    public LineRenderer _perimGO;

    private Thread _thread;
    public delegate void OnShapeComputed(PointCloudPolygon shape);



	/// <summary>
	/// The state stays at its default, Computing, until the worker thread finishes; until then
	/// PerimPts and polygonPoints return null.
	/// </summary>
	public PointCloudPolygon (PointCloudParticle[] pts)
    {
        _perimPts = new List<PointCloudParticle>();
        _clipPts = new List<IntPoint>();

        ThreadStart shapeJob = delegate { computePolygon(pts); };
        _thread = new Thread(shapeJob);
        _thread.Start();
    }

    /// <summary>
    /// Used for union results: the integer outline is kept as is, the particles are placed at the
    /// given height, and the shape starts as Firing so the next pollFiring draws it.
    /// </summary>
    public PointCloudPolygon(List<IntPoint> polygon, float height)
    {
        _perimPts = new List<PointCloudParticle>();
        _clipPts = polygon;
        _perimPts = intPolygonToParticle(polygon,height);
        _computeState = ComputingPoly.Firing;
    }

    public List<PointCloudParticle> PerimPts
    {
        get
        {
            return (_computeState != ComputingPoly.Computing) ? _perimPts : null;
        }
    }

    public double Area()
    {
        
        // Clipper.Area is in scaled units squared, so a 1 by 1 square, stored as 1024 by 1024,
        // gives 1048576 / 1048576 = 1.
        return Clipper.Area(_clipPts) / (ptScale * ptScale);
    }

    /// <summary>
    /// Fires at most once per shape: the callback runs while the state is Firing, the state then
    /// becomes Done, and later polls do nothing.
    /// </summary>
    public void pollFiring(OnShapeComputed computedCallback)
    {
        if(_computeState == ComputingPoly.Firing)
        {
            computedCallback(this);
            _computeState = ComputingPoly.Done;
        }
    }

    public PointCloudParticle[] polygonPoints()
    {
        return (_computeState==ComputingPoly.Firing || _computeState == ComputingPoly.Done) ? _perimPts.ToArray() : null;
    }

    public Vector3[] rawPolygonPoints()
    {
        return PointCloudParticle.toVector3Array(this.polygonPoints());
    }


    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        PointCloudPolygon otherPoly = (PointCloudPolygon)obj;
        bool eq = this._clipPts.Count() == otherPoly._clipPts.Count();
        if(eq){
            for(int i=0; i<this._clipPts.Count(); i++)
            {
                eq &= this._clipPts[i] == otherPoly._clipPts[i];
                if(!eq)
                {
                    break;
                }
            }
            
        }
        return eq;
    }

    public override int GetHashCode()
    {
        // The hash comes from the points in order, as Equals compares them.
        return _clipPts.Aggregate(_clipPts.Count, (hash, pt) => hash * 31 + pt.GetHashCode());
    }



    private List<IntPoint> particlesToIntPolygon(List<PointCloudParticle> pts)
    {
        // Only x and z are kept, and the cast truncates toward zero, so x = 1.2345 gives 1264.128
        // and is stored as 1264.
        var intPts = pts.Select(pcPts => new IntPoint((Int64)(pcPts.StartPosition.x * ptScale),
                                                      (Int64)(pcPts.StartPosition.z * ptScale)))
                        .ToList();


        return intPts;
    }

    private List<PointCloudParticle> intPolygonToParticle(List<IntPoint> pts, float height=0)
    {
        var ptParticle = pts.Select(intPt => new PointCloudParticle(new Vector3(((float)intPt.X) / ptScale,height,((float)intPt.Y) / ptScale)))
                            .ToList();


        return ptParticle;
    }



    private void computePolygon(PointCloudParticle[] pts)
    {
        if(pts.Length > 0)
        {
            // Runs on the worker thread; only the outline returned by ConvexHull.GetConvexHull is
            // kept as the perimeter.
            _perimPts = ConvexHull.GetConvexHull(new List<PointCloudParticle>(pts));
            
            _clipPts = particlesToIntPolygon(_perimPts);

            var sum = new IntPoint(0, 0);
            _clipPts.ForEach(pt => sum = new IntPoint(sum.X + pt.X, sum.Y + pt.Y));
            // The centre is the mean of the outline points, truncated by integer division.
            var center = new IntPoint(sum.X / _clipPts.Count, sum.Y / _clipPts.Count);
            // Sorts by angle around the centre using Atan2(dx, -dy): a point straight toward -y
            // from the centre gets 0, and one toward +x gets π/2. Only _clipPts is reordered;
            // _perimPts keeps the hull's order.
            _clipPts = _clipPts.OrderBy(pt => Math.Atan2(pt.X - center.X, -(pt.Y - center.Y))).ToList();

            _computeState = ComputingPoly.Sterile;


        }
        else
        {
            // With no points the state stays Computing, so combinePointCloudShapes skips the shape
            // and its point accessors return null.
            UnityEngine.Debug.LogError("Creating a polygon with no points");
        }



    }

    private enum ComputingPoly
    {
        Computing,
        Recomputing,
        Firing,
        Done,
        Sterile
    };

    /// <summary>
    /// Overlapping outlines come out of the union as one path, so fewer output paths than inputs
    /// means at least one merge. For example, three ready shapes of which two overlap give two
    /// paths, and the merge branch runs. The caller's list is replaced through ref.
    /// </summary>
    public static bool combinePointCloudShapes(ref List<PointCloudPolygon> polys, float combinedHeight)
    {
        // Shapes whose worker thread is still running are left out of the union and kept as they
        // are; the states are read once, so both passes below see the same shapes.
        var shapes = polys.Where(poly => poly._computeState != PointCloudPolygon.ComputingPoly.Computing).ToList();
        var shapesPts = shapes.Select(shape => shape._clipPts).ToList();

        var solution = new List<List<IntPoint>>();
        Clipper c = new Clipper();
        c.Clear();
        c.AddPaths(shapesPts, PolyType.ptSubject, true);
        c.Execute(ClipType.ctUnion, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

        var didChangeAll = (solution.Count < shapesPts.Count);
        List<PointCloudPolygon> outPolys;

        if (didChangeAll) { 

                    //check if there is a change
            bool didChange = true;

            foreach (var sol in solution)
            {
                if (!shapesPts.Contains(sol))
                {
                    didChange = false;
                    break;
                }
            }

            // The merge branch keeps shapes that are still Computing and drops every ready shape,
            // destroying its line renderer object after 0.3 s. It then adds one new Firing shape
            // per union path at combinedHeight.
            outPolys = polys.Where(poly => !shapes.Contains(poly)).ToList();
            foreach (var shape in shapes)
            {
                if (shape._perimGO)
                {
                    GameObject.Destroy(shape._perimGO.gameObject,.3f);
                }
            }

            foreach (var sol in solution)
            {
                var newShape = new PointCloudPolygon(sol, combinedHeight);
                outPolys.Add(newShape);
            }

            // The returned flag is the negation of didChange, which stays true only if
            // List.Contains finds every union path in shapesPts.
            didChangeAll = !didChange;
        }
        else
        {
            // Nothing merged: the same list is kept, and newly finished Sterile shapes become
            // Firing, so pollFiring draws each of them once.
            outPolys = polys;
            foreach (var poly in outPolys)
            {
                if (poly._computeState == PointCloudPolygon.ComputingPoly.Sterile)
                {
                    poly._computeState = PointCloudPolygon.ComputingPoly.Firing;
                }
            }
        }
        polys = outPolys;
        return didChangeAll;
     }
}
