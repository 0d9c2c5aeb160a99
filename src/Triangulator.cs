using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear-clipping triangulation of a simple polygon, convex or concave, given in either winding.
/// Triangles come out clockwise in (x, y), so with x and y taken as world x and z (PolyMesh) they
/// face up.
/// </summary>
public class Triangulator
{
  Vector2[] _pts;

  public Triangulator(Vector2[] points)
  {
    _pts = points;
  }

  public int[] Triangulate()
  {
    var tris = new List<int>();
    var ring = new List<int>();
    for (int i = 0; i < _pts.Length; i++)
    {
      ring.Add(i);
    }
    if (ring.Count < 3)
    {
      return tris.ToArray();
    }
    // Work on a clockwise ring, so every convex corner turns right.
    if (area() > 0)
    {
      ring.Reverse();
    }
    int v = 0;
    int misses = 0;
    while (ring.Count > 2 && misses < ring.Count)
    {
      int n = ring.Count;
      int a = ring[(v + n - 1) % n], b = ring[v % n], c = ring[(v + 1) % n];
      float turn = cross(_pts[a], _pts[b], _pts[c]);
      if (turn == 0)
      {
        // A straight or doubled corner adds no area: drop it.
        ring.RemoveAt(v % n);
        misses = 0;
      }
      else if (turn < 0 && isEar(ring, a, b, c))
      {
        tris.Add(a);
        tris.Add(b);
        tris.Add(c);
        ring.RemoveAt(v % n);
        misses = 0;
      }
      else
      {
        v++;
        misses++;
      }
      v %= ring.Count;
    }
    return tris.ToArray();
  }

  // No other corner of the ring may lie inside or on the clockwise triangle a, b, c.
  bool isEar(List<int> ring, int a, int b, int c)
  {
    Vector2 pa = _pts[a], pb = _pts[b], pc = _pts[c];
    foreach (int i in ring)
    {
      Vector2 p = _pts[i];
      if (i == a || i == b || i == c || p == pa || p == pb || p == pc)
      {
        continue;
      }
      if (cross(pa, pb, p) <= 0 && cross(pb, pc, p) <= 0 && cross(pc, pa, p) <= 0)
      {
        return false;
      }
    }
    return true;
  }

  // Signed area, positive for a counter-clockwise polygon.
  float area()
  {
    float sum = 0;
    for (int i = 0, j = _pts.Length - 1; i < _pts.Length; j = i++)
    {
      sum += _pts[j].x * _pts[i].y - _pts[i].x * _pts[j].y;
    }
    return sum / 2;
  }

  static float cross(Vector2 a, Vector2 b, Vector2 c)
  {
    return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
  }
}
