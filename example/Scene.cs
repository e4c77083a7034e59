// The host's part: the scene and prefabs that Unity's editor would hold, built in code, and the
// player's hands. The example and the tests both start from here.
using System;
using System.Collections.Generic;
using System.Linq;
using Survival;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Built by Build; the example and tests reach every script through these fields and drive input
/// with Touch, Walk, StartBuilding and Place.
/// </summary>
public class SurvivalScene
{
    /// <summary>
    /// Building gets these through its layer fields, and Pieces picks the buildings layer out of
    /// the scene's box colliders.
    /// </summary>
    public const int TerrainLayer = 8, BuildingsLayer = 9;

    public Camera camera;
    public PlayerController player;
    public Game game;
    public Level level;
    public Building building;
    public TreesController trees;
    public AnimalController animals;
    public UITextTween textAlpha, textSize;
    public UITween imageAlpha, imageSize;
    public Banner banner;
    public Button marketButton, closeButton;

    // Each piece's box: centre and size in its own frame (see Survival.Buildings).
    static readonly (string name, Vector3 center, Vector3 size)[] PieceBoxes =
    {
        ("Bonfire", new Vector3(0, 0.25f, 0), new Vector3(0.8f, 0.5f, 0.8f)),
        ("Floor", new Vector3(0, -0.1f, 0), new Vector3(3, 0.2f, 3)),
        ("Wall", new Vector3(0, 1.5f, 0), new Vector3(3, 3, 0.2f)),
        ("Window", new Vector3(0, 1.5f, 0), new Vector3(3, 3, 0.2f)),
        ("Door", new Vector3(0, 1.5f, 0), new Vector3(3, 3, 0.2f)),
        ("Roof", new Vector3(0, 0.1f, 0), new Vector3(3, 0.2f, 3)),
        ("Garden", new Vector3(0, 0.05f, 0), new Vector3(2, 0.2f, 2)),
    };

    public static SurvivalScene Build()
    {
        // Clears the host's scene objects, pending destroys, registered resources, opened URLs and
        // touches, so a second Build starts from nothing.
        Host.NewScene();
        // Touch aims at the screen's centre, which is (640, 360) at this size.
        Host.SetScreen(1280, 720);
        var scene = new SurvivalScene();
        // Prefabs are registered before any script exists, so a load by path in an early Awake or
        // Start can find them.
        RegisterBuildingPrefabs();

        var terrain = new GameObject("Terrain", typeof(BoxCollider)) { layer = TerrainLayer };
        // A 1000 x 1 x 1000 box centred 0.5 down puts the top face at y 0; moved by (-200, 0,
        // -200), it covers x and z from -700 to 300.
        Box(terrain, new Vector3(0, -0.5f, 0), new Vector3(1000, 1, 1000));
        terrain.transform.position = new Vector3(-200, 0, -200);

        var cameraObject = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        // A pitch of 90 about x turns the camera's forward from +z to straight down.
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        scene.camera = cameraObject.GetComponent<Camera>();

        scene.player = new GameObject("Player", typeof(PlayerController)).GetComponent<PlayerController>();
        scene.player.transform.position = new Vector3(-100, 0, -100);
        // Five of every item kind; an item that was never set would read 0 from Inventory.
        foreach (Items.ItemType type in Enum.GetValues(typeof(Items.ItemType)))
            scene.player.inventory.SetPluralItemCount(type, 5);

        scene.game = new GameObject("Game", typeof(Game)).GetComponent<Game>();
        scene.game.buildingOKButton = new GameObject("OK", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        // Starts hidden; the example reads activeSelf as whether OK is offered.
        scene.game.buildingOKButton.gameObject.SetActive(false);
        scene.game.buildingCancelButton = new GameObject("Cancel", typeof(RectTransform), typeof(Button)).GetComponent<Button>();

        scene.level = new GameObject("Level", typeof(Level)).GetComponent<Level>();
        // A 10 s day, which is 500 frames at the default 0.02 s step.
        scene.level.dayLength = 10f;

        scene.building = new GameObject("Building", typeof(Building)).GetComponent<Building>();
        scene.building.terrainLayer = TerrainLayer;
        scene.building.buildingsLayer = BuildingsLayer;
        scene.building.cam = scene.camera;
        // Starts as an empty list rather than null.
        scene.building.gardens = new List<Garden>();

        scene.trees = BuildTrees();
        scene.animals = BuildAnimals(scene.level);
        BuildUI(scene);
        return scene;
    }

    /// <summary>
    /// Needs a BoxCollider already on the object; every caller creates the object with one.
    /// </summary>
    static void Box(GameObject go, Vector3 center, Vector3 size)
    {
        var box = go.GetComponent<BoxCollider>();
        box.center = center;
        box.size = size;
    }

    static void RegisterBuildingPrefabs()
    {
        foreach (var piece in PieceBoxes)
        {
            // Each of the seven pieces gets a real prefab: a box collider on the buildings layer,
            // tagged with the piece's name and loadable as Buildings/<name>.
            GameObject prefab = Host.Prefab(piece.name, typeof(BoxCollider));
            prefab.tag = piece.name;
            prefab.layer = BuildingsLayer;
            Box(prefab, piece.center, piece.size);
            // Only the bonfire gets a Bonfire component, and so only it burns out, after 10 s.
            if (piece.name == "Bonfire") prefab.AddComponent<Bonfire>().lifeTime = 10f;
            Host.Register("Buildings/" + piece.name, prefab);

            // Each piece also gets a preview prefab, loadable as Buildings/Highlighted/<name>,
            // whose single renderer is listed in TempBuildingItem so its tint can be changed.
            GameObject preview = Host.Prefab(piece.name + "Preview", typeof(MeshRenderer), typeof(TempBuildingItem));
            var renderer = preview.GetComponent<MeshRenderer>();
            renderer.material = new Material();
            // White at half alpha until something retints it.
            renderer.material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
            preview.GetComponent<TempBuildingItem>().renderers = new Renderer[] { renderer };
            Host.Register("Buildings/Highlighted/" + piece.name, preview);
        }
    }

    // Trees and stones in 4x4 small chunks at negative x and z; the root stays inactive until its
    // fields are set, as a loaded scene's would be before Awake.
    static TreesController BuildTrees()
    {
        var root = new GameObject("Trees");
        root.SetActive(false);
        var stones = new GameObject("Stones").transform;
        int id = 0;
        // A 4 x 4 grid of 256-unit cells: cell (x, z) holds three trees 70 apart and one stone;
        // cell (1, 0) gets trees at x -296, -366 and -436 with z -128, all in chunk 1 by
        // PlayerController's floor(-x / 256).
        for (int x = 0; x < 4; x++)
        {
            for (int z = 0; z < 4; z++)
            {
                // ++id runs before the name is made, so the trees are Tree_1 to Tree_48, and each
                // stone takes the number of the last tree in its cell: Stone_3, Stone_6 and so on.
                for (int i = 0; i < 3; i++) NewChild("Tree_" + ++id, root.transform, -(x * 256 + 40 + i * 70), -(z * 256 + 128));
                NewChild("Stone_" + id, stones, -(x * 256 + 128), -(z * 256 + 60));
            }
        }
        var trees = root.AddComponent<TreesController>();
        trees.treePref = Host.Prefab("Tree");
        trees.stonePref = Host.Prefab("Stone");
        trees.treeFarPref = Host.Prefab("TreeFar", typeof(MeshFilter), typeof(MeshRenderer));
        // The far prefab's mesh has two vertices, a ground point and a point 8 up.
        trees.treeFarPref.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 8, 0) } };
        trees.treeFarPref.GetComponent<MeshRenderer>().material = new Material();
        trees.stonesParent = stones;
        root.SetActive(true);
        return trees;
    }

    /// <summary>
    /// The position is set before parenting, so it is a world position; a null parent leaves the
    /// object at the root.
    /// </summary>
    static Transform NewChild(string name, Transform parent, float x, float z)
    {
        Transform t = new GameObject(name).transform;
        t.position = new Vector3(x, 0, z);
        t.parent = parent;
        return t;
    }

    // Three spawn points a kind (the parent and two children), 200 units behind the player.
    static AnimalController BuildAnimals(Level level)
    {
        var animals = new GameObject("Animals", typeof(AnimalController)).GetComponent<AnimalController>();
        animals.levelScript = level;
        string[] kinds = { "Goat", "Boar", "Bear", "Wolf", "Raptor" };
        var parents = new Transform[5];
        var prefabs = new GameObject[5];
        for (int k = 0; k < 5; k++)
        {
            // Kind k's points sit at x -60 - 20k, from goats at -60 to raptors at -140, with the
            // parent at z -300 and its children at -310 and -320.
            parents[k] = NewChild(kinds[k] + "Points", null, -60 - 20 * k, -300);
            NewChild(kinds[k] + "Point1", parents[k], -60 - 20 * k, -310);
            NewChild(kinds[k] + "Point2", parents[k], -60 - 20 * k, -320);
            prefabs[k] = Host.Prefab(kinds[k], typeof(Animal));
            // Health rises by 25 per kind: goat 50, boar 75, bear 100, wolf 125, raptor 150.
            prefabs[k].GetComponent<Animal>().health = 50 + 25 * k;
        }
        (animals.goatsPointsParent, animals.boarsPointsParent, animals.bearsPointsParent, animals.wolfsPointsParent, animals.raptorsPointsParent) = (parents[0], parents[1], parents[2], parents[3], parents[4]);
        (animals.goatPrefab, animals.boarPrefab, animals.bearPrefab, animals.wolfPrefab, animals.raptorPrefab) = (prefabs[0], prefabs[1], prefabs[2], prefabs[3], prefabs[4]);
        // Goats by day, boars in the morning, bears in the evening, wolves at night, raptors always.
        animals.goatsTiming = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        animals.boarsTiming = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, 0));
        animals.bearsTiming = new AnimationCurve(new Keyframe(0.5f, 0), new Keyframe(0.75f, 1), new Keyframe(1, 0));
        animals.wolfsTiming = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1));
        // The keys span 0 to 1: goats peak at 0.5, boars at 0.25 and bears at 0.75; wolves are 1
        // at both ends and 0 at 0.5, and raptors stay at 1.
        animals.raptorsTiming = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        return animals;
    }

    static void BuildUI(SurvivalScene scene)
    {
        // Two UITextTween components sit on one object; the first one found becomes the alpha
        // tween and the second the size tween.
        var text = new GameObject("Hint", typeof(RectTransform), typeof(Text), typeof(UITextTween), typeof(UITextTween));
        text.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
        UITextTween[] textTweens = text.transform.GetComponentsInChildren<UITextTween>();
        (scene.textAlpha, scene.textSize) = (textTweens[0], textTweens[1]);
        var image = new GameObject("Arrow", typeof(RectTransform), typeof(Image), typeof(UITween), typeof(UITween));
        image.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
        UITween[] imageTweens = image.transform.GetComponentsInChildren<UITween>();
        (scene.imageAlpha, scene.imageSize) = (imageTweens[0], imageTweens[1]);
        // Both text tweens share the one Text, a speed of 1 and a minimum of 0.4.
        foreach (UITextTween tween in textTweens)
        {
            tween.texts = new[] { text.GetComponent<Text>() };
            tween.speed = 1f;
            tween.tweeningMinValue = 0.4f;
        }
        foreach (UITween tween in imageTweens)
        {
            tween.sprites = new[] { image.GetComponent<Image>() };
            tween.speed = 1f;
        }
        // Only the size tweens get a type set; the alpha tweens keep their default.
        scene.textSize.type = UITextTween.Type.size;
        scene.imageSize.type = UITween.Type.size;

        scene.banner = new GameObject("Banner", typeof(RectTransform), typeof(Banner)).GetComponent<Banner>();
        scene.banner.marketURL = "market://details?id=com.example.survival";
        scene.marketButton = new GameObject("Market", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        scene.closeButton = new GameObject("Close", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        // The buttons sit under the banner, and each click goes to a Banner method: Market to
        // GoToMarket, Close to CloseBunner.
        scene.marketButton.transform.parent = scene.banner.transform;
        scene.closeButton.transform.parent = scene.banner.transform;
        scene.marketButton.onClick.AddListener(scene.banner.GoToMarket);
        scene.closeButton.onClick.AddListener(scene.banner.CloseBunner);
    }

    // The player's finger: the camera looks straight down from 5 above the spot and the screen's
    // centre is touched for one frame.
    public void Touch(Vector3 spot)
    {
        // With the straight-down rotation from Build, the camera sits 5 above spot and its centre
        // looks down on it.
        camera.transform.position = spot + Vector3.up * 5f;
        Host.SetTouches(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Host.RunFrames(1);
        // Cleared after one frame, so the scripts see exactly one frame of touch.
        Host.SetTouches();
    }

    /// <summary>
    /// One frame is run so PlayerController.Update can notice a new chunk.
    /// </summary>
    public void Walk(float x, float z)
    {
        player.transform.position = new Vector3(x, 0, z);
        Host.RunFrames(1);
    }

    // The child of that name, or null.
    public static Transform Child(Transform parent, string name) => Enumerable.Range(0, parent.childCount).Select(parent.GetChild).FirstOrDefault(t => t.name == name);

    // The building pieces in the scene, oldest first.
    public static BoxCollider[] Pieces() => UnityEngine.Object.FindObjectsOfType<BoxCollider>().Where(c => c.gameObject.layer == BuildingsLayer).ToArray();

    /// <summary>
    /// The building type is set first, then the state that switches building on.
    /// </summary>
    public void StartBuilding(Buildings.BuildingType type)
    {
        building.buildingType = type;
        game.state = Game.GameState.Building;
    }

    // Touches the spot and clicks OK when the button shows; returns whether it did.
    public bool Place(Buildings.BuildingType type, Vector3 spot)
    {
        // Unlike Try in the example, this cancels nothing when OK is hidden; the frame runs either
        // way, so a placement or a refusal settles before the return.
        StartBuilding(type);
        Touch(spot);
        bool shown = game.buildingOKButton.gameObject.activeSelf;
        if (shown) game.buildingOKButton.onClick.Invoke();
        Host.RunFrames(1);
        return shown;
    }
}
