/*
 * Exercises floor tracking in the AR world: point clouds pushed into the AR session become floor
 * outlines on a worker thread, overlapping outlines are merged by Clipper polygon clipping, and
 * the merged outline is meshed. Edges that stay in view near the camera for enough passes in a row
 * are aged to rigid, smoothed into straight runs and dressed with placed prefabs. Tests that need
 * a finished outline sleep after a frame because the worker is not done on the frame the cloud
 * arrives. The settings tests check that slider tuning reaches the config and is saved in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ClipperLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Xunit;

// Floor tracking in the in-store world: outlines, their union, edges aged to rigid, smoothed, dressed.
public class FloorTests : AppTest
{
    // Past the splash, in a store, in the Environment world with a floor found at -1.4.
    void InTheWorld()
    {
        ToMainMenu();
        // A fix inside a store, which the Environment world needs.
        Input.location.SetLocation(60.1699f, 24.9384f);
        Go("EnvironmentButton");
        Assert.Equal("Environment", Current());
        UnityARSessionNativeInterface.AddFloorPlane(-1.4f);
    }

    // A frame's cloud: a grid of floor points over x0..x1, z0..z1 (half-metre steps), and one point above.
    static void Cloud(float x0, float x1, float z0, float z1)
    {
        // The point above the floor must be left out of the outline, which is why every corner is
        // later checked at −1.4.
        var points = new List<Vector3> { new Vector3(0, -0.5f, 2) };
        // Both ends are included because half-metre steps are exact in float: −1..1 by 1.5..4
        // gives 5 × 6 = 30 floor points.
        for (float x = x0; x <= x1; x += 0.5f)
            for (float z = z0; z <= z1; z += 0.5f) points.Add(new Vector3(x, -1.4f, z));
        UnityARSessionNativeInterface.PushPointCloud(points.ToArray());
        Frames(1);
        Thread.Sleep(100); // the outline is computed on a worker thread
    }

    static IEnumerable<GameObject> Named(string name) => Active().Where(g => g.name == name);

    [Fact]
    public void FloorFramesAreJoinedMeshedAndDressedAlongTheirEdges()
    {
        InTheWorld();
        // The rectangles [−1,1]×[1.5,4] and [0,2]×[2.5,5] overlap, so their union has eight
        // corners, one of them at (1, 2.5) where they meet.
        Cloud(-1, 1, 1.5f, 4);
        Cloud(0, 2, 2.5f, 5);
        Wait(1.5f);
        var outline = Named("FloorOutline(Clone)").Single().GetComponent<LineRenderer>();
        var corners = new Vector3[outline.positionCount];
        outline.GetPositions(corners);
        Assert.Equal(8, corners.Length); // the union of two overlapping rectangles
        Assert.All(corners, c => Assert.Equal(-1.4f, c.y, 3));
        Assert.Contains(corners, c => Vector3.Distance(c, new Vector3(1, -1.4f, 2.5f)) < 0.01f);
        var mesh = Get<MeshFilter>("FloorMesh").mesh;
        // 18 indices make six triangles, the n − 2 a fan needs for eight corners.
        Assert.Equal(18, mesh.triangles.Length);

        // Edges have to age and be dressed before any objects appear.
        Wait(5);
        var placed = Find("FloorObjects").transform.Cast<Transform>().ToArray();
        Assert.NotEmpty(placed);
        Assert.All(placed, t => Assert.Contains(t.name, new[] { "Statue(Clone)", "Tree(Clone)", "Rock(Clone)" }));
        Assert.InRange(placed.Count(t => t.name == "Statue(Clone)"), 1, 2);
        // Objects stand half a metre above the floor found at −1.4.
        Assert.All(placed, t => Assert.Equal(-1.4f + 0.5f, t.position.y, 3));
    }

    /// <summary>
    /// Finds the settings row whose label starts with the setting's name and a colon.
    /// </summary>
    static Slider Setting(string name) => Active().First(g => g.name == "SettingItem(Clone)" && g.GetComponentInChildren<Text>().text.StartsWith(name + ":"))
        .GetComponentInChildren<Slider>();

    [Fact]
    public void SettingsPanelSavesItsTuningAndTheToggleHoldsFrames()
    {
        InTheWorld();
        var config = Get<FloorTrackingConfig>("FloorTracking");
        var maxDist = Setting("maxDistM");
        Assert.Equal(8f, maxDist.value);
        maxDist.value = 12.6f;
        // The slider runs from 1 to 16, the label shows the raw 12.6, and the config keeps the
        // whole number 12.
        Assert.Equal(12f, config.MaxDistM);
        Assert.Equal("maxDistM: 1, 16-> 12.6", maxDist.transform.parent.GetComponentInChildren<Text>().text);
        // Saving happens after a delay, so PlayerPrefs is read only after this wait.
        Wait(2.1f);
        Assert.Equal(12f, PlayerPrefs.GetFloat("MaxDistM"));

        Press("TrackingToggle");
        // The toggle's Animator "active" flag follows the tracking flag.
        Assert.False(config.MasterEnable);
        Assert.False(Get<Animator>("TrackingToggle").GetBool("active"));
        Cloud(-1, 1, 1.5f, 4);
        Wait(1.5f);
        Assert.Empty(Named("FloorOutline(Clone)"));
        // Turning tracking back on builds an outline from the cloud already held, without a new
        // push.
        Press("TrackingToggle");
        Frames(1);
        Thread.Sleep(100);
        Wait(1.5f);
        Assert.Single(Named("FloorOutline(Clone)"));

        InTheWorld(); // after a restart
        Assert.Equal(12f, Get<FloorTrackingConfig>("FloorTracking").MaxDistM);
        Assert.Equal(12f, Setting("maxDistM").value);
    }

    // A finished outline: the convex hull of a square's corners and centre on the floor.
    static PointCloudPolygon Square(float x, float z, float size = 1)
    {
        var pts = new[] { (0f, 0f), (size, 0f), (size, size), (0f, size), (size / 2, size / 2) }
            .Select(p => new PointCloudParticle(new Vector3(x + p.Item1, -1.4f, z + p.Item2))).ToArray();
        var poly = new PointCloudPolygon(pts);
        // Waits up to 500 × 2 ms for the worker to set PerimPts.
        for (int i = 0; poly.PerimPts == null && i < 500; i++) Thread.Sleep(2);
        return poly;
    }

    [Fact]
    public void OverlappingOutlinesAreUnitedAndSeparateOnesFireOnce()
    {
        Launch();
        // b overlaps a by a quarter square, and c lies well apart from both.
        PointCloudPolygon a = Square(0, 0), b = Square(0.5f, 0.5f), c = Square(5, 5);
        // Area can be signed by winding, so its absolute value is compared.
        Assert.Equal(1.0, System.Math.Abs(a.Area()), 3);
        var polys = new List<PointCloudPolygon> { a, c };
        // With nothing overlapping the call returns false and leaves the list as it was.
        Assert.False(PointCloudPolygon.combinePointCloudShapes(ref polys, -1.4f));
        Assert.Equal(new[] { a, c }, polys);
        int fired = 0;
        // pollFiring calls back only once, however often it is polled.
        a.pollFiring(s => fired++);
        a.pollFiring(s => fired++);
        Assert.Equal(1, fired);

        var pending = new PointCloudPolygon(new PointCloudParticle[0]); // its worker never finishes
        polys = new List<PointCloudPolygon> { a, b, c, pending };
        Assert.True(PointCloudPolygon.combinePointCloudShapes(ref polys, -1.2f));
        Assert.Equal(3, polys.Count);
        Assert.Contains(pending, polys); // kept for a later pass
        var union = polys.Single(p => System.Math.Abs(p.Area()) > 1.5);
        // Worked number: 1 + 1 − 0.25 overlap = 1.75 square metres.
        Assert.Equal(1.75, System.Math.Abs(union.Area()), 3);
        Assert.Equal(8, union.polygonPoints().Length);
        // The united outline is placed at the height passed in, −1.2, not at the inputs' −1.4.
        Assert.All(union.rawPolygonPoints(), p => Assert.Equal(-1.2f, p.y));
    }

    [Fact]
    public void EdgesSeenNearTheCameraEightPassesRunningTurnRigidAndAreSmoothed()
    {
        InTheWorld();
        var hardener = Get<EdgeHardener>("FloorTracking");
        // IntPoint uses 1024 units per metre, so this square spans x −0.5..0.5 and z 2..3, the
        // ranges that edge midpoints are checked against below.
        var near = new List<IntPoint> { new IntPoint(-512, 2048), new IntPoint(512, 2048), new IntPoint(512, 3072), new IntPoint(-512, 3072) };
        var far = near.Select(p => new IntPoint(p.X, p.Y + 30 * 1024)).ToList();
        var aside = near.Select(p => new IntPoint(p.X - 5 * 1024, p.Y)).ToList(); // near but out of view
        var shapes = new[] { near, far, aside }.Select(p => new PointCloudPolygon(p, -1.4f)).ToList();
        // Seven passes, one miss and seven more never reach eight passes in a row.
        for (int i = 0; i < 7; i++) hardener.ageEdgeCache(shapes);
        hardener.ageEdgeCache(shapes.Skip(1).ToList()); // unseen once: the near edges lose their age
        for (int i = 0; i < 7; i++) hardener.ageEdgeCache(shapes);
        Log();
        Wait(1);
        Assert.DoesNotContain("starting edge spliting", Log());
        Assert.Empty(hardener.getSmoothedEdges());

        // The eighth pass in a row starts splitting; the log text is matched as it stands.
        hardener.ageEdgeCache(shapes);
        Assert.Contains("starting edge spliting", Log());
        Wait(1);
        var edges = hardener.getSmoothedEdges();
        Assert.NotEmpty(edges);
        Assert.All(edges, e => Assert.InRange(e.MidPt.z, 1.9f, 3.1f)); // none from the others
        Assert.All(edges, e => Assert.InRange(e.MidPt.x, -0.6f, 0.6f));
        Assert.NotEmpty(Find("FloorObjects").transform.Cast<Transform>());

        int split = edges.Count;
        shapes.Add(new PointCloudPolygon(near.Select(p => new IntPoint(p.X, p.Y + 2048)).ToList(), -1.4f)); // more floor in view
        for (int i = 0; i < 8; i++) hardener.ageEdgeCache(shapes);
        Wait(1);
        Assert.True(edges.Count > split);
        Assert.Equal(edges.Count, edges.Distinct().Count()); // the earlier connections are not split again
    }

    [Fact]
    public void ChainedEdgesAreSmoothedIntoStraightRuns()
    {
        // The run along x has a 0.1 bump at x = 2, then turns to run along z at x = 3.
        var pts = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0.1f), new Vector3(3, 0, 0), new Vector3(3, 0, 1), new Vector3(3, 0, 2) };
        // The links are given in reverse order, and simplifyEdgeConnections still chains them into
        // one ordered line.
        var links = Enumerable.Range(0, 5).Reverse().Select(i => new SurfEdgeConnection(new SurfEdge(pts[i], pts[i + 1]))).ToList();
        var chain = Assert.Single(SurfEdgeConnection.simplifyEdgeConnections(links));
        Assert.Equal(pts, chain.lineList());
        // With a 0.5 tolerance the bump is absorbed, while the corner at (3,0,0) starts a second
        // run.
        var runs = chain.getSmoothEdges(0.5f);
        Assert.Equal(2, runs.Length);
        Near(pts[0], runs[0].StartPt);
        // The first run's end is fitted through the bump, so it lands near z 0.05 rather than at
        // the corner.
        Near(new Vector3(3, 0, 0.05f), runs[0].EndPt, 0.01f);
        Near(pts[3], runs[1].StartPt);
        Near(pts[5], runs[1].EndPt);
        Assert.Equal(runs, chain.getSmoothEdges(0.05f)); // kept until the chain grows

        // The line runs out to x = 2 and comes back to x = −1.
        var turn = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(-1, 0, 0.05f) };
        var back = Assert.Single(SurfEdgeConnection.simplifyEdgeConnections(
            Enumerable.Range(0, 3).Reverse().Select(i => new SurfEdgeConnection(new SurfEdge(turn[i], turn[i + 1]))).ToList()));
        Assert.Equal(2, back.getSmoothEdges(0.5f).Length); // an end turned back starts a new run
    }

    [Fact]
    public void PlacementPicksPrefabsThatFitWithinTheirLimits()
    {
        InTheWorld();
        var placer = Get<FloorObjectPlacingController>("FloorTracking");
        // The statue needs 1 m and may be placed at most twice; a rock needs 0.3 m and has weight
        // 0.5.
        var prefabs = new List<FloorObjectPrefab> {
            new FloorObjectPrefab { _name = "Statue", _limit = 2, _requiredLengthSpace = 1f, _floorPrefab = new GameObject("Statue") },
            new FloorObjectPrefab { _name = "Rock", _requiredLengthSpace = 0.3f, _weight = 0.5f } };
        string Pick(float space)
        {
            placer.GetFloorObjectPrefabs(space, prefabs, out var found);
            return string.Join(",", found.Select(f => f._name));
        }
        Assert.Equal("Statue", Pick(1.2f));
        var edge = new SurfEdge(new Vector3(0, -1.4f, 2), new Vector3(1.2f, -1.4f, 2));
        FloorObjectPrefab.CreateObjects(new List<GameObject>(), prefabs.Take(1).ToList(), edge, Camera.main, null); // placing the pick counts it once
        Assert.Equal("Statue", Pick(1.2f));
        // Three rocks fit in 1.2 m, but a fourth would need more than 1.2, just as one rock finds
        // nothing in 0.3.
        Assert.Equal("Rock,Rock,Rock", Pick(1.2f)); // the statue's limit is reached
        Assert.Equal("", Pick(0.3f)); // needs more than its own length
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OutlinesOfEitherWindingBecomeUpFacingMeshes(bool clockwise)
    {
        Launch();
        // An L of area 3: a 2 × 2 square with a 1 × 1 corner removed.
        var outline = new[] { (0, 0), (2, 0), (2, 1), (1, 1), (1, 2), (0, 2) }.Select(p => new Vector3(p.Item1, -1, p.Item2)).ToArray();
        if (clockwise) System.Array.Reverse(outline);
        var bak = new GameObject("FloorBak", typeof(MeshFilter), typeof(MeshRenderer), typeof(PolyMeshBak));
        Frames(1); // PolyMeshBak needs its Start first
        bak.GetComponent<PolyMeshBak>().regenerateMesh(outline);
        var go = new GameObject("Floor", typeof(MeshFilter), typeof(MeshRenderer), typeof(PolyMesh));
        go.GetComponent<PolyMesh>().regenerateMesh(outline); // PolyMesh does without
        foreach (var mesh in new[] { go, bak }.Select(g => g.GetComponent<MeshFilter>().mesh))
        {
            var v = mesh.vertices;
            var t = mesh.triangles;
            // 12 indices make four triangles, the n − 2 that six corners need.
            Assert.Equal(12, t.Length);
            // Each cross product's y is twice that triangle's signed area seen from above, so a
            // positive y means the face points up.
            var faces = Enumerable.Range(0, 4).Select(i => Vector3.Cross(v[t[3 * i + 1]] - v[t[3 * i]], v[t[3 * i + 2]] - v[t[3 * i]])).ToArray();
            Assert.All(faces, f => Assert.True(f.y > 0));
            Assert.Equal(6f, faces.Sum(f => f.y), 3); // twice the L's area
            Assert.Equal(-1f, mesh.bounds.center.y, 3);
        }
        var uv = go.GetComponent<MeshFilter>().mesh.uv;
        // PolyMesh sets UVs, and the corner at (2,1) gets u = 2/6.
        Assert.Equal(2f / 6, uv[System.Array.FindIndex(outline, p => p.x == 2 && p.z == 1)].x, 4);
        // PolyMeshBak leaves the mesh without UVs.
        Assert.Empty(bak.GetComponent<MeshFilter>().mesh.uv);

        var square = new[] { (0, 0), (1, 0), (1, 1), (0, 1) }.Select(p => new Vector3(p.Item1, -1, p.Item2)).ToArray();
        go.GetComponent<PolyMesh>().regenerateMesh(square); // a smaller outline than before
        bak.GetComponent<PolyMeshBak>().regenerateMesh(square);
        foreach (var mesh in new[] { go, bak }.Select(g => g.GetComponent<MeshFilter>().mesh))
        {
            // Regenerating with fewer points leaves no vertices from the earlier outline.
            Assert.Equal(square, mesh.vertices);
            Assert.Equal(6, mesh.triangles.Length);
        }
        Assert.Equal(4, go.GetComponent<MeshFilter>().mesh.uv.Length);
    }
}
