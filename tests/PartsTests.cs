/*
 * Unit checks of small components: animator state behaviours that send messages, disable objects
 * or block input, a skinning example, UI helpers, a PolyTree subclass and the point cloud holder.
 * Behaviour<T> builds a state behaviour with one field set, so each test can call its state
 * callbacks directly with a blank AnimatorStateInfo rather than running an animation.
 */
using System.Linq;
using SelriLia;
using SVGImporter.ClipperLib;
using UnityEngine;
using Xunit;

// The smaller parts: animator state behaviours, the skinning example, UI helpers, PolyTree, PointCloud.
public class PartsTests : AppTest
{
    static T Behaviour<T>(string field, object value) where T : StateMachineBehaviour, new()
    {
        var b = new T();
        Set(b, field, value);
        return b;
    }

    [Fact]
    public void AnimatorStatesMessageDisableAndBlockInput()
    {
        ToMainMenu();
        Go("TermsButton");
        // The Terms object gets an Animator so that the behaviours have a target to message.
        var animator = Find("Terms").AddComponent<Animator>();
        var state = Get<TermsStateBehaviour>("Terms");
        var info = new AnimatorStateInfo();
        var open = Behaviour<Mechanim_BaseStateBehavior_AnimationStateMessages>("message", "OnEnterOpen");
        var closed = Behaviour<Mechanim_BaseStateBehavior_AnimationStateMessages>("message", "OnEnterClosed");
        // closed sends its message on exit, while open keeps the default of entry.
        Set(closed, "on", Mechanim_BaseStateBehavior_AnimationStateMessages.OnEnum.exit);
        open.OnStateExit(animator, info, 0);
        Assert.False(state.isOpen);
        open.OnStateEnter(animator, info, 0);
        Assert.True(state.isOpen);
        closed.OnStateEnter(animator, info, 0);
        Assert.True(state.isOpen);
        closed.OnStateExit(animator, info, 0);
        Assert.False(state.isOpen);
        Log();
        // A message with no receiver must not log an error.
        Behaviour<Mechanim_BaseStateBehavior_AnimationStateMessages>("message", "NoSuchMethod").OnStateEnter(animator, info, 0);
        Assert.DoesNotContain("Error", Log());

        var block = new Mechanim_BlockEvents();
        // The EventSystem object is turned off on entry and stays off through updates even after
        // being turned back on, until exit restores it.
        block.OnStateEnter(animator, info, 0);
        Assert.Null(Find("EventSystem"));
        GlobalValues.instance.eventSystemObject.SetActive(true);
        block.OnStateUpdate(animator, info, 0);
        Assert.Null(Find("EventSystem"));
        block.OnStateExit(animator, info, 0);
        Assert.NotNull(Find("EventSystem"));

        var menu = Get<Animator>("HamburgerMenu");
        // The menu object is disabled only on exit, not on enter or update.
        var disable = Behaviour<Mechanim_DisableOn>("disableOn", Mechanim_DisableOn.OnEnum.Exit);
        disable.OnStateEnter(menu, info, 0);
        disable.OnStateUpdate(menu, info, 0);
        Assert.NotNull(Find("HamburgerMenu"));
        disable.OnStateExit(menu, info, 0);
        Assert.Null(Find("HamburgerMenu"));
    }

    [Fact]
    public void BindPoseExampleSkinsAQuadToTwoAnimatedBones()
    {
        Launch();
        var go = new GameObject("Skinned");
        go.transform.position = new Vector3(2, 0, 0);
        go.AddComponent<BindPoseExample>();
        Frames(1);
        var skin = go.GetComponent<SkinnedMeshRenderer>();
        // Both bones are direct children of the skinned object.
        Assert.Equal(new[] { "Lower", "Upper" }, skin.bones.Select(b => b.name));
        Assert.All(skin.bones, b => Assert.Same(go.transform, b.parent));
        var mesh = skin.sharedMesh;
        // The first two vertices follow bone 0 and the last two follow bone 1.
        Assert.Equal(new[] { 0, 0, 1, 1 }, mesh.boneWeights.Select(w => w.boneIndex0));
        // Worked number: bone 1's bind pose maps (1,5,0) to (1,0,0), an offset of −5 in y.
        Near(new Vector3(1, 0, 0), mesh.bindposes[1].MultiplyPoint(new Vector3(1, 5, 0)));
        Near(new Vector3(-1, 0, 0), mesh.bindposes[0].MultiplyPoint(new Vector3(-1, 0, 0)));
        Assert.True(go.GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void SmallHelpersKeepTheirRules()
    {
        Launch();
        var go = new GameObject("Helpers");
        var button = go.AddComponent<ButtonData>();
        // A position set before Start is overwritten by Start.
        button.SetPosition(4);
        var fix = go.AddComponent<StupidUnityBugFix>();
        go.transform.position = new Vector3(1, 2, 3);
        Frames(1);
        Assert.Equal(2, button.GetPosition()); // Start puts it in the middle
        button.SetPosition(3);
        Assert.Equal(3, button.GetPosition());
        // After one frame the helper object sits at (0,−75,0) locally, not where it was put.
        Near(new Vector3(0, -75, 0), go.transform.localPosition);

        var parent = new GameObject("Parent");
        var target = new GameObject("Target");
        target.transform.SetParent(parent.transform);
        var toggle = go.AddComponent<ToggleGameobject>();
        Set(toggle, "_toggleGameobject", target);
        parent.SetActive(false); // its own flag flips even while hidden by the parent
        toggle.toggleGameObject();
        Assert.False(target.activeSelf);
        toggle.toggleGameObject();
        Assert.True(target.activeSelf);
        Assert.False(target.activeInHierarchy);

        var old = new GameObject("OldGlobals");
        // A second GlobalValues takes over the instance and destroys the first one together with
        // its object.
        var first = old.AddComponent<GlobalValues>();
        var second = new GameObject("Globals").AddComponent<GlobalValues>();
        Assert.Same(second, GlobalValues.instance);
        Assert.True(first == null);
        Assert.True(old == null); // the older persistent object goes too

        var tile = go.AddComponent<ActiveTileData>();
        tile.SetID(5);
        // ID 5 reads back as 0.5 before any range is set, and ID 6 against a range of 4 gives a
        // slider value of 1.
        Assert.Equal(0.5f, tile.GetID());
        tile.SetMaxSliderRange(4);
        tile.SetID(6);
        Assert.Equal(1f, tile.ExpectedSliderValue);
    }

    class Tree : PolyTree
    {
        /// <summary>
        /// Exposes the protected child list so the test can add nodes directly.
        /// </summary>
        public void Add(PolyNode node) => m_Childs.Add(node);
    }

    [Fact]
    public void PolyTreeGivesItsFirstChildUntilCleared()
    {
        var tree = new Tree();
        Assert.Null(tree.GetFirst());
        PolyNode a = new PolyNode(), b = new PolyNode();
        tree.Add(a);
        tree.Add(b);
        Assert.Same(a, tree.GetFirst());
        tree.Clear();
        Assert.Null(tree.GetFirst());
        // Clear also brings Total back to 0.
        Assert.Equal(0, tree.Total);
    }

    [Fact]
    public void PointCloudHoldsItsPointsAndPutsTheGroundAtZero()
    {
        var points = new[] { new Vector3(0, -1.4f, 2), new Vector3(1, -1.3f, 2) };
        var cloud = new AssemblyCSharp.PointCloud(points);
        // The cloud holds the same array it was given.
        Assert.Same(points, cloud.Points);
        Assert.Equal(0f, cloud.assessGroundHeight(0.5f, 0.1f));
    }
}
