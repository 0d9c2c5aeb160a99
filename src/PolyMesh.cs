using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a flat mesh from a traced outline. Vertices keep their 3D positions, but triangulation
/// and UVs use only x and z.
/// </summary>
public class PolyMesh : MonoBehaviour {

    [SerializeField]
    private Material _material;
    [SerializeField]
    private Vector2[] _v2s;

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

    float _textSizeInMeters = 6f;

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
        // regenerateMesh can be called before Start, so the filter and a fresh mesh are fetched
        // here as well.
        if (_mf == null)
        {
            _mf = GetComponent<MeshFilter>();
            _mr = GetComponent<MeshRenderer>();

            var m = new Mesh();
            _mf.mesh = m;
        }
        var mesh = _mf.mesh;

        _v2s = convertToVector2(verts);
        var triangulator = new Triangulator(_v2s);


        var indices = triangulator.Triangulate();

        var x1 = 0f;
        var y1 = 0f;
        
        // UVs map a 6 m square to 0..1, so one texture tile spans 6 metres. A point at x = 3 gets
        // u = 0.5, and one at x = 9 gets u = 1.5.
        var x2 = _textSizeInMeters;
        var y2 = _textSizeInMeters;

        var min = new Vector2(x1, y1);
        var max = new Vector2(x2, y2);

        var diff = max - min;
        var uvs = new Vector2[_v2s.Length];
        //UV deformed:
        for (int i = 0; i < uvs.Length; i++)
        {
            var uv = _v2s[i] - min;
            uvs[i] = new Vector2(uv.x / diff.x, uv.y / diff.y);
        }

        // The old geometry is cleared first, or a shorter vertex array would be rejected against
        // the old triangles; vertices must then be set before triangles.
        mesh.Clear();
        mesh.vertices = verts;

        mesh.triangles = indices;
        mesh.uv = uvs;
        // Normals and bounds are recomputed only after the new geometry is in place.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
    #endregion

    // Update is called once per frame
    void Update() {

    }

}
