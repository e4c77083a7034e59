/*
 * xUnit tests that drive a built SurvivalScene frame by frame through Host and assert on what it
 * produces. They cover the day timer wrapping, tree and stone chunks streaming around the player,
 * clamping of positions into edge chunks, UI tweens that pulse and restore, and the banner
 * buttons. xUnit builds a new instance for each test, so every test starts from a fresh scene.
 */
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;
using static SurvivalScene;

public class WorldTests
{
    readonly SurvivalScene scene = SurvivalScene.Build();

    /// <summary>
    /// One frame runs before each test so the scene's components have started.
    /// </summary>
    public WorldTests() => Host.RunFrames(1);

    [Fact]
    public void TheDayTimerRunsAndStartsAgainFromZero()
    {
        // One frame moves 9.97 to 9.99, a step of 0.02; the next step would reach 10.01, yet the
        // timer must read exactly zero, so the overshoot is dropped rather than carried.
        scene.level.dayTimer = 9.97f;
        Host.RunFrames(1);
        Assert.Equal(9.99f, scene.level.dayTimer, 4);
        Host.RunFrames(1);
        Assert.Equal(0f, scene.level.dayTimer);
    }

    [Fact]
    public void TreesAreStreamedNearAndFarAroundThePlayerAndFelledOnesStayGone()
    {
        Transform root = scene.trees.transform;
        // Order() makes the check independent of the order in which chunks were created.
        Assert.Equal(new[] { "TreeChunk_0_0", "TreeChunk_0_1", "TreeChunk_1_0", "TreeChunk_1_1", "TreeChunkGroup_0_1", "TreeChunkGroup_1_0", "TreeChunkGroup_1_1" },
            Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Order());
        Assert.Equal(3, Child(root, "TreeChunk_1_1").childCount);
        Assert.Equal(1, Child(scene.trees.stonesParent, "StoneChunk_1_1").childCount);
        Assert.Equal(24, Child(root, "TreeChunkGroup_1_0").GetComponent<MeshFilter>().mesh.vertices.Length);
        // A group's mesh that is rebuilt or torn down goes with it.
        Mesh[] GroupMeshes() => root.GetComponentsInChildren<MeshFilter>().Select(filter => filter.sharedMesh).ToArray();
        // Takes the group meshes before the move; every mesh no longer in use afterwards must
        // compare equal to null, which for a Unity object means it was destroyed.
        void Walk(float x, float z)
        {
            Mesh[] meshes = GroupMeshes();
            scene.Walk(x, z);
            Assert.All(meshes.Except(GroupMeshes()), mesh => Assert.True(mesh == null));
        }

        // This move loads chunk 2_0 and cuts group 1_0's mesh from 24 to 12 vertices.
        Walk(-300, -100);
        Assert.Equal(3, Child(root, "TreeChunk_2_0").childCount);
        Assert.Equal(12, Child(root, "TreeChunkGroup_1_0").GetComponent<MeshFilter>().mesh.vertices.Length);

        GameObject felled = Child(root, "TreeChunk_1_0").GetChild(0).gameObject;
        string name = felled.name;
        // After removal the chunk is unloaded by walking far away, then rebuilt by walking back;
        // it must come back with 2 trees instead of 3 and without the felled one.
        scene.trees.RemoveTree(felled);
        Walk(-900, -100);
        Assert.Null(Child(root, "TreeChunk_1_0"));
        Assert.Equal(22, Child(root, "TreeChunkGroup_0_0").GetComponent<MeshFilter>().mesh.vertices.Length);
        Walk(-300, -100);
        Transform chunk = Child(root, "TreeChunk_1_0");
        Assert.Equal(2, chunk.childCount);
        Assert.Null(Child(chunk, name));
        // These last walks only check that replaced meshes are destroyed.
        Walk(-300, -900);
        Walk(-300, -300);
    }

    [Fact]
    public void PositionsOutsideTheMapAreClampedIntoTheEdgeChunks()
    {
        var root = new GameObject("MoreTrees");
        // Kept inactive so the controller's Awake and OnEnable run only at activation, after the
        // trees and stonesParent are set.
        root.SetActive(false);
        foreach (var (name, x) in new[] { ("Tree_900", 10f), ("Tree_901", -5000f) })
        {
            var tree = new GameObject(name).transform;
            tree.position = new Vector3(x, 0, x);
            tree.parent = root.transform;
        }
        var trees = root.AddComponent<TreesController>();
        trees.stonesParent = new GameObject("NoStones").transform;
        root.SetActive(true);
        // The ids come from the trailing numbers in the tree names.
        Assert.Equal(900, Assert.Single(trees.chunks[0, 0].treesValues).id);
        Assert.Equal(901, Assert.Single(trees.chunks[13, 15].treesValues).id);
        Vector2 edge = scene.trees.Check(new Vector3(-9000, 0, -9000)), origin = scene.trees.Check(new Vector3(50, 0, 50));
        Assert.Equal((13f, 15f, 0f, 0f), (edge.x, edge.y, origin.x, origin.y));
    }

    [Fact]
    public void UITextTweenPulsesAlphaAndSizeAndRestoresThemWhenTurnedOff()
    {
        var text = scene.textAlpha.texts[0];
        scene.textAlpha.Enabled = scene.textSize.Enabled = true;
        Host.RunFrames(10);
        // Disabling must restore the text's alpha and size at once, without running another frame.
        Assert.Equal(0.4f + 0.2f * 0.6f, text.color.a, 4);
        Assert.Equal(200 * 1.15f, text.rectTransform.sizeDelta.x, 3);
        scene.textAlpha.Enabled = scene.textSize.Enabled = false;
        Assert.Equal(1f, text.color.a);
        Assert.Equal((200f, 40f), (text.rectTransform.sizeDelta.x, text.rectTransform.sizeDelta.y));
    }

    [Fact]
    public void UITweenPulsesAlphaAndSizeAndRestoresThemWhenTurnedOff()
    {
        var image = scene.imageAlpha.sprites[0];
        scene.imageAlpha.Enabled = scene.imageSize.Enabled = true;
        Host.RunFrames(60);
        Assert.Equal(0.8f, image.color.a, 4);
        Assert.Equal(64 * 0.85f, image.rectTransform.sizeDelta.x, 3);
        scene.imageAlpha.Enabled = scene.imageSize.Enabled = false;
        Assert.Equal(1f, image.color.a);
        Assert.Equal((64f, 64f), (image.rectTransform.sizeDelta.x, image.rectTransform.sizeDelta.y));
    }

    [Fact]
    public void TheBannersButtonsOpenItsStorePageAndHideIt()
    {
        // The list must hold exactly one URL, so one click opens the page once.
        scene.marketButton.onClick.Invoke();
        Assert.Equal(new[] { scene.banner.marketURL }, Host.OpenedURLs);
        scene.closeButton.onClick.Invoke();
        Assert.False(scene.banner.gameObject.activeSelf);
    }
}
