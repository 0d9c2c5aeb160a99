using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Convex hull of point-cloud particles on the floor plane (x and z), by Andrew's monotone chain.
/// The hull runs counter-clockwise seen from above; points on a hull edge are dropped.
/// </summary>
public static class ConvexHull
{
  public static List<PointCloudParticle> GetConvexHull(List<PointCloudParticle> points)
  {
    var pts = points.OrderBy(p => p.x).ThenBy(p => p.z).ToList();
    if (pts.Count < 3)
    {
      return pts;
    }
    var hull = new List<PointCloudParticle>();
    // First pass builds the lower chain, second the upper one over the reversed points; each chain
    // drops its last point, which starts the other chain.
    for (int pass = 0; pass < 2; pass++)
    {
      int start = hull.Count;
      foreach (var p in pts)
      {
        while (hull.Count >= start + 2 && cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
        {
          hull.RemoveAt(hull.Count - 1);
        }
        hull.Add(p);
      }
      hull.RemoveAt(hull.Count - 1);
      pts.Reverse();
    }
    return hull;
  }

  // Positive when a, b, c turn counter-clockwise in the x-z plane.
  static float cross(PointCloudParticle a, PointCloudParticle b, PointCloudParticle c)
  {
    return (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
  }
}
