/*
 * Chains edges end to start into polylines and reduces each chain to fewer, straighter edges.
 * simplifyEdgeConnections appends any connection whose start matches another's end onto that one,
 * marks the absorbed one empty and keeps only the non-empty connections. getSmoothEdges then
 * merges runs of edges that stay near a common direction. It caches the result until a further
 * combine adds edges.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SurfEdgeConnection {

    private bool _empty = false;

    public LinkedList<SurfEdge> _surfEdges = new LinkedList<SurfEdge>();
    List<SurfEdge> _combinedSurfEdges = new List<SurfEdge>();
    bool _newEdges = true;

    public SurfEdgeConnection(SurfEdge edge) {
        _surfEdges.AddFirst(edge);
    }

    public Vector3 StartPt { get { return _surfEdges.First.Value.StartPt; } }
    public Vector3 EndPt { get { return _surfEdges.Last.Value.EndPt; } }
    public bool isEmpty {
        get { return _empty; }
        set { _empty = value; }
    }

    public static List<SurfEdgeConnection> simplifyEdgeConnections(List<SurfEdgeConnection> connectedEdges)
    {
        for (int i = 0; i < connectedEdges.Count; i++)
        {
            var ls1 = connectedEdges[i];

            for (int j = 0; j < connectedEdges.Count; j++)
            {
                if (j == i) {
                    continue;
                }

                // As ls1 grows, its end moves on, so a later j in the same sweep can extend it
                // again; combineEdge skips connections that are already absorbed.
                ls1.combineEdge(connectedEdges[j]);
            }
        }

        var newLines = connectedEdges.Where(ce => !ce.isEmpty).ToList();

        return newLines;
    }

    private bool combineEdge(SurfEdgeConnection oth)
    {
        bool done = false;
        if (!isEmpty && !oth.isEmpty && this.EndPt == oth.StartPt) {

            foreach (var op in oth._surfEdges)
            {
                _surfEdges.AddLast(op);
            }
            oth.isEmpty = true;
            done = true;
        }
        // Setting this flag makes the next getSmoothEdges recompute instead of reusing its cache.
        _newEdges |= done;
        return done;
    }

    public SurfEdge[] getSmoothEdges(float maxAwayDist)
    {
        var combinedEdges = _combinedSurfEdges;

        if (_newEdges)
        {
            _newEdges = false;
            computeSmoothEdges(maxAwayDist, out combinedEdges);

            _combinedSurfEdges = combinedEdges;
        }

        // While the flag is clear, the cached edges are returned whatever maxAwayDist is passed.
        return combinedEdges.ToArray();
    }

    void computeSmoothEdges(float maxAwayDist, out List<SurfEdge> combinedEdges)
    {
        combinedEdges = new List<SurfEdge>();

        SurfEdge firstEdge = _surfEdges.First.Value;

        Vector3 collectedDiff = firstEdge.EndPt - firstEdge.StartPt;
        var prevLeastEdge = firstEdge;
        int edCount = 1;

        foreach (var ed in _surfEdges)
        {
            if (ed == firstEdge) {
                continue;
            }

            // Only the direction of avgDiff is used, by the angle and by Normalize, so the divisor
            // does not change the result.
            var avgDiff = collectedDiff / edCount;
            var diff = ed.EndPt - firstEdge.StartPt;

            var angle = Mathf.Abs(Vector3.AngleBetween(avgDiff, diff));
            // Example: run start (0,0,0), average (1,0,0), edge end (2,0,0.1) give an angle of
            // about 0.05 rad and awayDist of about 0.1, so the edge joins the run when maxAwayDist
            // is larger.
            var awayDist = diff.magnitude * Mathf.Tan(angle);

            // An end more than a right angle off the run turns back, however close it lies.
            if (awayDist > maxAwayDist || angle > Mathf.PI / 2)
            {
                avgDiff.Normalize();
                var avgDist = (prevLeastEdge.EndPt - firstEdge.StartPt).magnitude;
                var avgSization = avgDiff * avgDist;
                var endPoint = avgSization + firstEdge.StartPt;

                // The emitted edge follows the run's direction and is as long as the distance to
                // the last accepted end, so its end point is projected rather than taken from an
                // original edge.
                combinedEdges.Add(new SurfEdge(firstEdge.StartPt, endPoint));

                firstEdge = ed;
                collectedDiff = firstEdge.EndPt - firstEdge.StartPt;
                prevLeastEdge = firstEdge;
            }
            else
            {
                collectedDiff += diff;
                edCount++;
                prevLeastEdge = ed;
            }
        }
        combinedEdges.Add(new SurfEdge(firstEdge.StartPt, prevLeastEdge.EndPt));
    }

    public Vector3[] lineList()
    {
        var points = _surfEdges.Select(e => e.StartPt).ToList();
        points.Add(_surfEdges.Last.Value.EndPt);
        return points.ToArray();
    }
}
