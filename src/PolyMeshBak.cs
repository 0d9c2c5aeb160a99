using System.Linq;
using UnityEngine;

/// <summary>
/// Same outline-to-mesh build as PolyMesh, but with no UVs. Start must run before regenerateMesh,
/// since _mf is set only there.
/// </summary>
public class PolyMeshBak : MonoBehaviour {

    [SerializeField]
    private Material _material;
    [SerializeField]
    private Vector2[] _v2s;

    private const float _width = 1f;
    private const float _height = 2f;

    private MeshFilter _mf;
    private MeshRenderer _mr;

    #region initial-test

    // Use this for initialization
    void Start() {

        _mf = GetComponent<MeshFilter>();
        _mr = GetComponent<MeshRenderer>();

        var m = new Mesh();
        _mf.mesh = m;
    }
    #endregion

    #region orientation-test

    /// <summary>
    /// A 1 by 2 metre rectangle lying on the y = 0 plane.
    /// </summary>
    Vector3[] v = new Vector3[] {
            new Vector3(0,0,0),
            new Vector3(_width,0,0),
            new Vector3(_width,0,_height),
            new Vector3(0,0,_height)
    };

    #endregion

    public void regenerateMesh(Vector3[] verts)
    {
        generateMesh(verts);
    }
    #region regenerate mesh

    private Vector2[] convertToVector2(Vector3[] xzPts)
    {
        return xzPts.Select(pt => new UnityEngine.Vector2(pt.x, pt.z)).ToArray();
    }

    // see exampel at https://answers.unity.com/questions/15950/how-to-set-vertices-triangles-normals-etc-to-make.html
    private void generateMesh(Vector3[] verts)
    {
        var mesh = _mf.mesh;

        _v2s = convertToVector2(verts);
        var triangulator = new Triangulator(_v2s);

        var indices = triangulator.Triangulate();

        // The old geometry is cleared first, then vertices go in before triangles so the indices
        // never refer beyond the vertex array.
        mesh.Clear();
        mesh.vertices = verts;
        mesh.triangles = indices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
    #endregion

    // Update is called once per frame
    void Update() {

    }

}
