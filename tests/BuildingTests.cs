/*
 * Drives building mode through the scene's helpers: start a piece type, touch a spot, then press
 * OK or Cancel. It checks where pieces land and snap, which spots are refused, what each OK takes
 * from the inventory, and what goes when a floor is destroyed or a bonfire burns out. Each test
 * works on its own freshly built scene and runs frames to let the scripts act.
 */
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;
using B = Survival.Buildings.BuildingType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BuildingTests
{
    readonly SurvivalScene scene = SurvivalScene.Build();
    /// <summary>
    /// Plain terrain used wherever a test needs open ground; a floor placed here ends up 0.1 above
    /// it.
    /// </summary>
    readonly Vector3 ground = new Vector3(-100, 0, -110);

    public BuildingTests() => Host.RunFrames(1);

    /// <summary>
    /// The OK button is up only while the preview stands on a valid spot, as the refusal checks
    /// below show.
    /// </summary>
    bool OKShown => scene.game.buildingOKButton.gameObject.activeSelf;
    /// <summary>
    /// A valid preview is tinted green (red 0, green 1) and a refused one red (red 1), read from
    /// the first material's _TintColor.
    /// </summary>
    static Color Tint(TempBuildingItem preview) => preview.renderers[0].materials[0].GetColor("_TintColor");

    [Fact]
    public void PlacingAFloorAndOKPutsItWhereTheGreenPreviewStood()
    {
        scene.StartBuilding(B.Floor);
        scene.Touch(ground);
        TempBuildingItem preview = Object.FindObjectsOfType<TempBuildingItem>().Single();
        Vector3 shown = preview.transform.position;
        Assert.True(OKShown);
        Assert.Equal((0f, 1f), (Tint(preview).r, Tint(preview).g));

        scene.game.buildingOKButton.onClick.Invoke();
        Host.RunFrames(1);
        // After OK and one frame the floor stands exactly where the preview was shown, and one
        // floor item is used, leaving 4 of the 5.
        Assert.Equal(shown, Assert.Single(scene.building.floors).position);
        Assert.Equal(0.1f, shown.y, 4);
        Assert.Equal(4, scene.player.inventory.GetPluralItemCount(Items.ItemType.Floor));
        Assert.Equal(Game.GameState.Game, scene.game.state);
        Assert.Empty(Object.FindObjectsOfType<TempBuildingItem>());
        Assert.False(OKShown);
    }

    [Fact]
    public void CancelDropsThePreviewAndHidesOK()
    {
        scene.StartBuilding(B.Floor);
        scene.Touch(ground);
        scene.game.buildingCancelButton.onClick.Invoke();
        Host.RunFrames(1);
        Assert.Empty(Object.FindObjectsOfType<TempBuildingItem>());
        Assert.False(OKShown);
        Assert.Empty(scene.building.floors);
    }

    [Fact]
    public void OKUsesOneItemOfThePlacedTypeOnly()
    {
        // With the garden count at 0, OK still places the pumpkin and takes the count to -1, while
        // floors keep their 5: only one item of the placed type is taken.
        scene.player.inventory.SetPluralItemCount(Items.ItemType.PumpkinGarden, 0);
        Assert.True(scene.Place(B.Pumpkin, ground));
        Assert.Equal(-1, scene.player.inventory.GetPluralItemCount(Items.ItemType.PumpkinGarden));
        Assert.Equal(5, scene.player.inventory.GetPluralItemCount(Items.ItemType.Floor));
        Assert.Equal(Garden.PlantType.Pumpkin, Assert.Single(scene.building.gardens).Type);
    }

    [Fact]
    public void PiecesSnapToTheSidesAndSpotsOfTheirNeighbours()
    {
        // In these cases the side follows the larger of |x| and |z| in the floor's frame: (0.2, 0,
        // 1) is side 0, (1, 0, -0.5) side 1, (0.3, 0, -1) side 2 and (-1, 0, 0.9) side 3.
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { new Vector3(0.2f, 0, 1), new Vector3(1, 0, -0.5f), new Vector3(0.3f, 0, -1), new Vector3(-1, 0, 0.9f) }.Select(Buildings.FloorSideOfLocalPoint));
        scene.player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Assert.True(scene.Place(B.Floor, ground));
        Transform floor = scene.building.floors[0];
        Vector3 south = new Vector3(0, 0, -1.2f), north = new Vector3(0, 0, 1.2f);

        Assert.True(scene.Place(B.Floor, floor.position + north));
        // Floors are 3 apart: one touched 1.2 north of the first lands at the first floor's local
        // (-3, 0, 0).
        AssertNear(floor.TransformPoint(-3, 0, 0), scene.building.floors[1].position);
        Assert.True(scene.Place(B.Wall, floor.position + south));
        Transform wall = scene.building.walls[0];
        // A wall touched 1.2 south sits on the floor's edge, 1.5 from its centre, facing -z.
        AssertNear(floor.position + new Vector3(0, 0, -1.5f), wall.position);
        AssertNear(new Vector3(0, 0, -1), wall.forward);
        Assert.True(scene.Place(B.Bonfire, floor.position + new Vector3(0.5f, 0, -0.5f)));
        AssertNear(Vector3.up, scene.building.bonfires[0].rotation * Vector3.up);
        Assert.True(scene.Place(B.Roof, wall.position + Vector3.up * 3f));
        // A roof touched 3 above the wall sits 3 above the floor's centre, and a second one
        // touched north of it lands over the neighbouring floor.
        AssertNear(floor.position + Vector3.up * 3f, scene.building.roofs[0].position);
        Assert.True(scene.Place(B.Roof, scene.building.roofs[0].position + Vector3.up * 0.2f + north));
        AssertNear(scene.building.floors[1].position + Vector3.up * 3f, scene.building.roofs[1].position);

        Assert.True(scene.Place(B.Pumpkin, new Vector3(-120, 0, -120)));
        Assert.True(scene.Place(B.Pumpkin, new Vector3(-120, 0.15f, -119.2f)));
        // Gardens snap as well: the second lands 2 along the first garden's local -x.
        AssertNear(scene.building.gardens[0].transform.TransformPoint(-2, 0, 0), scene.building.gardens[1].transform.position);
    }

    /// <summary>
    /// The 0.001 tolerance absorbs float rounding from the rotations.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.001f, $"{expected} != {actual}");

    [Fact]
    public void InvalidSpotsStayRedWithNoOKAndPlaceNothing()
    {
        // A refusal keeps the preview red and OK hidden, and pressing OK and then Cancel leaves
        // the number of pieces as it was.
        void AssertRefused(B type, Vector3 spot)
        {
            int pieces = SurvivalScene.Pieces().Length;
            scene.StartBuilding(type);
            scene.Touch(spot);
            Assert.False(OKShown, $"{type} at {spot}");
            Assert.Equal(1f, Tint(Object.FindObjectsOfType<TempBuildingItem>().Single()).r);
            scene.game.buildingOKButton.onClick.Invoke();
            scene.game.buildingCancelButton.onClick.Invoke();
            Host.RunFrames(1);
            Assert.Equal(pieces, SurvivalScene.Pieces().Length);
        }
        // A 20 by 20 terrain box tilted 30 degrees about x makes a slope on which a floor is
        // refused.
        var ramp = new GameObject("Ramp", typeof(BoxCollider)) { layer = SurvivalScene.TerrainLayer };
        ramp.GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        ramp.transform.position = new Vector3(-150, 3, -150);
        ramp.transform.rotation = Quaternion.Euler(-30, 0, 0);
        AssertRefused(B.Floor, ramp.transform.position);
        // With no floor under it, a wall on bare ground is refused.
        AssertRefused(B.Wall, ground);

        Assert.True(scene.Place(B.Floor, ground));
        Transform floor = scene.building.floors[0];
        Assert.True(scene.Place(B.Floor, floor.position + new Vector3(0, 0, 1.2f)));
        Assert.True(scene.Place(B.Wall, floor.position + new Vector3(0, 0, 1.2f)));
        // Touching 1.2 south of the second floor picks the edge it shares with the first floor,
        // which already holds the wall, so a second wall is refused.
        AssertRefused(B.Wall, scene.building.floors[1].position + new Vector3(0, 0, -1.2f));
        Assert.True(scene.Place(B.Roof, scene.building.walls[0].position + Vector3.up * 3f));
        // South of the first roof nothing holds a roof up and it is refused; north, the spot is
        // allowed once and then refused as taken.
        AssertRefused(B.Roof, scene.building.roofs[0].position + new Vector3(0, 0.2f, -1.2f));
        Assert.True(scene.Place(B.Roof, scene.building.roofs[0].position + new Vector3(0, 0.2f, 1.2f)));
        AssertRefused(B.Roof, scene.building.roofs[0].position + new Vector3(0, 0.2f, 1.2f));
        // A bonfire touched 2 off the floor's centre and 0.1 below it is refused.
        AssertRefused(B.Bonfire, floor.position + new Vector3(2f, -0.1f, 0));

        // A floor made straight from the prefab, kept out of the building's lists, still refuses a
        // floor touched 2.5 from it.
        Object.Instantiate(Resources.Load<GameObject>("Buildings/Floor"), new Vector3(-130, 1, -130), Quaternion.identity);
        Host.RunFrames(1);
        AssertRefused(B.Floor, new Vector3(-130, 0, -127.5f));
    }

    [Fact]
    public void DestroyingAFloorRemovesWhatStandsOnIt()
    {
        Assert.True(scene.Place(B.Floor, ground));
        Transform floor = scene.building.floors[0];
        Assert.True(scene.Place(B.Floor, floor.position + new Vector3(1.2f, 0, 0)));
        Assert.True(scene.Place(B.Bonfire, floor.position + new Vector3(0, 0, 1.2f)));
        Assert.True(scene.Place(B.Bonfire, floor.position + new Vector3(0, 0, -1.2f)));
        Assert.True(scene.Place(B.Wall, floor.position + new Vector3(-1.2f, 0, 0)));
        Assert.True(scene.Place(B.Roof, scene.building.walls[0].position + Vector3.up * 3f));
        Transform neighbour = scene.building.floors[1];

        // Destroying the first floor also takes both bonfires on it and the roof over its wall,
        // leaving 2 of the 6 pieces, the neighbour floor among them.
        scene.building.DestroyBuilding(floor.gameObject);
        Host.RunFrames(1);
        Assert.True(floor == null);
        Assert.Equal(new[] { neighbour }, scene.building.floors);
        Assert.Empty(scene.building.bonfires);
        Assert.Empty(scene.building.roofs);
        Assert.Equal(2, SurvivalScene.Pieces().Length);

        // A floor stacked 0.5 above the neighbour and added to the list by hand goes with it,
        // leaving one piece.
        GameObject stacked = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Buildings/Floor"), neighbour.position + Vector3.up * 0.5f, neighbour.rotation);
        scene.building.floors.Add(stacked.transform);
        scene.building.DestroyBuilding(neighbour.gameObject);
        Host.RunFrames(1);
        Assert.Empty(scene.building.floors);
        Assert.Single(SurvivalScene.Pieces());
    }

    [Fact]
    public void ABonfireBurnsOutAfterItsLifeTime()
    {
        Assert.True(scene.Place(B.Bonfire, ground));
        // The bonfire is still there after 480 frames and gone by 500, taking the piece count to
        // 0.
        Host.RunFrames(480);
        Assert.Single(scene.building.bonfires);
        Host.RunFrames(20);
        Assert.Empty(scene.building.bonfires);
        Assert.Equal(0, SurvivalScene.Pieces().Length);
    }
}
