/*
 * Builds a two-bone skinned quad at runtime and animates it. Start creates a 2-by-5 rectangle mesh
 * and binds its two bottom vertices fully to a Lower bone and its two top vertices to an Upper
 * bone. It stores each bone's bind pose, hands the bones and mesh to a SkinnedMeshRenderer, then
 * plays a looping legacy clip that moves only the Lower bone along its local z axis.
 */
using UnityEngine;

public class BindPoseExample : MonoBehaviour
{
    void Start()
    {
        gameObject.AddComponent<Animation>();
        gameObject.AddComponent<SkinnedMeshRenderer>();
        SkinnedMeshRenderer skinner = GetComponent<SkinnedMeshRenderer>();
        Animation anim = GetComponent<Animation>();

        Mesh skinMesh = new Mesh();
        skinMesh.vertices = new Vector3[] {
            new Vector3(-1, 0, 0),
            new Vector3(1, 0, 0),
            new Vector3(-1, 5, 0),
            new Vector3(1, 5, 0)};
        skinMesh.uv = new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1)};
        // Two triangles, 0-1-2 and 1-3-2, share the diagonal from vertex 1 to vertex 2 and
        // together cover the quad.
        skinMesh.triangles = new int[] {0, 1, 2, 1, 3, 2};
        skinMesh.RecalculateNormals();

        skinner.material = new Material(Shader.Find("Diffuse"));

        // One entry per vertex, matched by index to the vertices array; each entry uses only slot
        // 0 at full weight, so every vertex follows exactly one bone.
        BoneWeight[] weights = new BoneWeight[4];

        // Hook vertices to bone with index 0
        weights[0].boneIndex0 = 0;
        weights[0].weight0 = 1.0f;

        weights[1].boneIndex0 = 0;
        weights[1].weight0 = 1.0f;

        // Hook vertices to bone with index 1
        weights[2].boneIndex0 = 1;
        weights[2].weight0 = 1.0f;

        weights[3].boneIndex0 = 1;
        weights[3].weight0 = 1.0f;

        skinMesh.boneWeights = weights;

        Transform[] bones = new Transform[2];
        Matrix4x4[] bindPoses = new Matrix4x4[2];

        // Setup lower node with proper bind pose
        bones[0] = new GameObject("Lower").transform;
        bones[0].parent = transform;
        bones[0].localRotation = Quaternion.identity;
        bones[0].localPosition = Vector3.zero;
        // The bind pose maps mesh space into bone space; because Lower sits at the parent's origin
        // with no rotation, this product comes out as the identity.
        bindPoses[0] = bones[0].worldToLocalMatrix * transform.localToWorldMatrix;

        // Setup upper node with proper bind pose
        bones[1] = new GameObject("Upper").transform;
        bones[1].parent = transform;
        bones[1].localRotation = Quaternion.identity;
        bones[1].localPosition = new Vector3(0, 5, 0);
        // Here the bind pose undoes the 5-unit local y offset, so the top vertices at y 5 land on
        // Upper's origin.
        bindPoses[1] = bones[1].worldToLocalMatrix * transform.localToWorldMatrix;

        skinMesh.bindposes = bindPoses;

        skinner.bones = bones;
        skinner.sharedMesh = skinMesh;

        // Animate
        AnimationCurve curve = new AnimationCurve();
        // Zero tangents ease each key: z goes from 0 to 3 at 1 s and back to 0 at 2 s, and then
        // the loop repeats.
        curve.keys = new Keyframe[] {
            new Keyframe(0.0f, 0.0f, 0.0f, 0.0f),
            new Keyframe(1.0f, 3.0f, 0.0f, 0.0f),
            new Keyframe(2.0f, 0.0f, 0.0f, 0.0f)};
        AnimationClip clip = new AnimationClip();
        // The path "Lower" is relative to this object and matches the child's name, so the bottom
        // edge swings while the top edge stays still.
        clip.SetCurve("Lower", typeof(Transform), "m_LocalPosition.z", curve);
        // The Animation component only plays legacy clips, so this must be set before AddClip.
        clip.legacy = true;
        clip.wrapMode = WrapMode.Loop;
        anim.AddClip(clip, "test");
        anim.Play("test");
    }
}
