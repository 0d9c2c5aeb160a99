// Stand-in for the Unity engine's meshes and renderers (Mesh, MeshFilter, Renderer, MeshRenderer,
// SkinnedMeshRenderer, LineRenderer, ParticleSystem, Material, Shader, BoneWeight): nothing is drawn;
// they hold what they are given, and Mesh computes its normals and bounds.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name, even an unknown one, gives a new Shader, and two calls give two objects that
        /// compare unequal. Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        int[] _triangles = new int[0];
        Matrix4x4[] _bindposes = new Matrix4x4[0];
        BoneWeight[] _boneWeights = new BoneWeight[0];

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        // As in Unity, the arrays are copied in and out.
        // As in Unity, a vertex array too short for the current triangles is rejected.
        public Vector3[] vertices
        {
            get => Copy(_vertices);
            set
            {
                value = Copy(value);
                if (Array.Exists(_triangles, i => i >= value.Length))
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                _vertices = value;
            }
        }
        /// <summary>
        /// Normals and UVs of any length are accepted in this stub, while Unity logs an error and
        /// rejects an array whose length differs from the vertex count.
        /// </summary>
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public Matrix4x4[] bindposes { get => Copy(_bindposes); set => _bindposes = Copy(value); }
        public BoneWeight[] boneWeights { get => Copy(_boneWeights); set => _boneWeights = Copy(value); }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _triangles = new int[0];
            _boneWeights = new BoneWeight[0];
            bounds = default;
        }

        public int[] triangles
        {
            get => Copy(_triangles);
            set
            {
                value = Copy(value);
                if (value.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                if (Array.Exists(value, i => i < 0 || i >= _vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                // Assigning triangles here leaves bounds as they were until RecalculateBounds
                // runs, whereas Unity recalculates the bounding volume on assignment.
                _triangles = value;
            }
        }

        // Area-weighted vertex normals of the triangles (clockwise winding faces the viewer).
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int t = 0; t + 2 < _triangles.Length; t += 3)
            {
                int a = _triangles[t], b = _triangles[t + 1], c = _triangles[t + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// mesh and sharedMesh are the same reference in this stub, whereas in Unity the first read
        /// of mesh duplicates the shared mesh so edits stay on this filter.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Reading material gives the shared object itself, whereas Unity's material getter first
        /// makes a copy for this renderer.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool loop { get; set; }

        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = m_Positions; Array.Resize(ref p, Math.Max(0, value)); m_Positions = p; }
        }
        // Only the first positionCount entries are used, as in Unity.
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float startSize;
            public Color32 startColor;
        }

        Particle[] particles = new Particle[0];

        public void SetParticles(Particle[] particles) => SetParticles(particles, particles.Length);
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, this.particles, this.particles.Length);
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, this.particles.Length);
            Array.Copy(this.particles, particles, n);
            return n;
        }
    }
}
