// Stand-in for the Clipper (version 1) polygon library under its old API; the work is done by the Clipper2
// package.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X, Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
        public bool Equals(IntPoint o) { return X == o.X && Y == o.Y; }
        public override bool Equals(object o) { return o is IntPoint p && Equals(p); }
        public override int GetHashCode() { return System.HashCode.Combine(X, Y); }
        public static bool operator ==(IntPoint a, IntPoint b) { return a.Equals(b); }
        public static bool operator !=(IntPoint a, IntPoint b) { return !a.Equals(b); }
    }

    public enum PolyType { ptSubject, ptClip }
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public class Clipper
    {
        readonly Clipper64 clipper = new Clipper64();

        public void Clear() { clipper.Clear(); }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            var p = new Paths64(paths.Select(ToPath64));
            // A clip path is always added as closed, whatever closed says, unlike Clipper 1, which
            // throws for an open clip path.
            if (polyType == PolyType.ptClip) clipper.AddClip(p);
            else if (closed) clipper.AddSubject(p);
            else clipper.AddOpenSubject(p);
            // This always gives true, where Clipper 1 gives false when none of the paths could be
            // added.
            return true;
        }

        // Both fill types must agree: Clipper2 takes one fill rule for subject and clip.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var result = new Paths64();
            bool ok = clipper.Execute(Enum.Parse<Clipper2Lib.ClipType>(clipType.ToString().Substring(2)),
                Enum.Parse<FillRule>(subjFillType.ToString().Substring(3)), result);
            solution.Clear();
            solution.AddRange(result.Select(path => path.Select(pt => new IntPoint(pt.X, pt.Y)).ToList()));
            return ok;
        }

        // Signed area, positive for counter-clockwise outlines, as in Clipper 1.
        public static double Area(List<IntPoint> poly) { return Clipper2Lib.Clipper.Area(ToPath64(poly)); }

        static Path64 ToPath64(List<IntPoint> path) { return new Path64(path.Select(pt => new Point64(pt.X, pt.Y))); }
    }
}
