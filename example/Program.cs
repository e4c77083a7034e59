// The start: does the host's part (the scene from Scene.cs, the frames, the player's hands) and
// prints what the game's own scripts did, job by job.
using System;
using System.Linq;
using Survival;
using UnityEngine;
using B = Survival.Buildings.BuildingType;

var scene = SurvivalScene.Build();
Host.RunFrames(1);
Building building = scene.building;
Inventory inventory = scene.player.inventory;

Console.WriteLine("== Building pieces ==");

void Try(string what, B type, Vector3 spot)
{
    // BuildingType and ItemType list their kinds in the same order, so the cast maps each piece to
    // the item it uses: B.Pumpkin, 6, becomes ItemType.PumpkinGarden.
    var item = (Items.ItemType)(int)type;
    // Both counts are taken before the touch so the lines below can show what the OK click
    // changed.
    int items = inventory.GetPluralItemCount(item), pieces = SurvivalScene.Pieces().Length;
    scene.StartBuilding(type);
    scene.Touch(spot);
    // Reads the first preview that FindObjectsOfType returns as the one this touch made.
    TempBuildingItem preview = UnityEngine.Object.FindObjectsOfType<TempBuildingItem>()[0];
    bool green = preview.renderers[0].materials[0].GetColor("_TintColor").g == 1f;
    bool shown = scene.game.buildingOKButton.gameObject.activeSelf;
    Console.WriteLine($"{what}: preview {(green ? "green" : "red")} at {preview.transform.position}, OK button {(shown ? "shown" : "hidden")}");
    // The click goes straight to the button's listeners; the frame after lets the scripts' Update
    // and the end-of-frame destroys run before anything is counted.
    scene.game.buildingOKButton.onClick.Invoke();
    Host.RunFrames(1);
    BoxCollider[] now = SurvivalScene.Pieces();
    // A placement is judged by a rise in the number of pieces on the buildings layer, and now[^1]
    // is the newest one because Pieces lists the oldest first.
    if (now.Length > pieces)
        Console.WriteLine($"  OK: {now[^1].gameObject.tag} placed at {now[^1].transform.position}; {item} items {items} -> {inventory.GetPluralItemCount(item)}; state {scene.game.state}");
    else
    {
        // Nothing was placed, so Cancel is pressed to drop the preview before the next try; the
        // printed count shows whether it did.
        scene.game.buildingCancelButton.onClick.Invoke();
        Host.RunFrames(1);
        Console.WriteLine($"  OK places nothing ({now.Length} pieces); Cancel leaves {UnityEngine.Object.FindObjectsOfType<TempBuildingItem>().Length} previews");
    }
}

// The terrain covers x and z from -700 to 300 with its top at y 0, so this spot is open ground
// away from the later tries.
Try("Floor on terrain", B.Floor, new Vector3(-100, 0, -110));
Transform floor = building.floors[0];
// Offsets of 1.2 from the floor's pivot lie inside its 3x3 square, near one edge: here |z| beats
// |x|, which Buildings' side rule reads as side 0 (+z).
Try("Floor beside the floor (+z)", B.Floor, floor.position + new Vector3(0, 0, 1.2f));
Try("Wall on the floor's +x edge", B.Wall, floor.position + new Vector3(1.2f, 0, 0));
Try("Window on the floor's -x edge", B.Window, floor.position + new Vector3(-1.2f, 0, 0));
Try("Door on the floor's -z edge", B.Door, floor.position + new Vector3(0, 0, -1.2f));
// Repeats the +x wall from three tries earlier, to show what a second piece on a taken edge does.
Try("Second wall on the +x edge", B.Wall, floor.position + new Vector3(1.2f, 0, 0));
Try("Wall on bare terrain", B.Wall, new Vector3(-90, 0, -120));
Try("Bonfire on flat terrain", B.Bonfire, new Vector3(-90, 0, -90));
Try("Bonfire on the floor", B.Bonfire, floor.position + new Vector3(0.5f, 0, 0.5f));
Try("Bonfire beside the wall", B.Bonfire, new Vector3(-98, 0, -110));
// walls[0] is the first wall placed; 3 up is the top of a wall 3 high.
Try("Roof on the wall", B.Roof, building.walls[0].position + new Vector3(0, 3, 0));
// roofs[0] is the roof from the try above; the next two tries touch 1.2 to either side of it along
// z.
Transform roof = building.roofs[0];
Try("Roof beside the roof, over the second floor", B.Roof, roof.position + new Vector3(0, 0.2f, 1.2f));
Try("Roof beside the roof, with no floor under it", B.Roof, roof.position + new Vector3(0, 0.2f, -1.2f));
Try("Pumpkin garden on terrain", B.Pumpkin, new Vector3(-110, 0, -90));
// 0.8 along +x stays inside the first garden's 2x2 square toward side 1, and 0.15 up is the top of
// a garden's box (centre 0.05, height 0.2).
Try("Pumpkin garden beside the garden (+x)", B.Pumpkin, building.gardens[0].transform.position + new Vector3(0.8f, 0.15f, 0));

scene.StartBuilding(B.Floor);
scene.Touch(new Vector3(-120, 0, -120));
// Counted after the touch frame and before Cancel, so it shows the preview this touch made.
Console.WriteLine($"Cancel: {UnityEngine.Object.FindObjectsOfType<TempBuildingItem>().Length} preview before");
scene.game.buildingCancelButton.onClick.Invoke();
Host.RunFrames(1);
Console.WriteLine($"  after: {UnityEngine.Object.FindObjectsOfType<TempBuildingItem>().Length} previews, OK button shown {scene.game.buildingOKButton.gameObject.activeSelf}, state {scene.game.state}");
// Returns the game to GameState.Game so the later sections run outside building mode.
scene.game.OnStopBuildingButton();

// Puts Building's own lists beside the count of pieces on the buildings layer, so the two can be
// compared after each destroy.
string Counts() => $"floors {building.floors.Count}, walls {building.walls.Count}, windows {building.windows.Count}, doors {building.doors.Count}, roofs {building.roofs.Count}, bonfires {building.bonfires.Count}, gardens {building.gardens.Count}; {SurvivalScene.Pieces().Length} pieces";
Console.WriteLine($"Before destroying the first floor: {Counts()}");
// Host removes destroyed objects at the end of a frame, which the RunFrames(1) after this
// supplies.
building.DestroyBuilding(floor.gameObject);
Host.RunFrames(1);
Console.WriteLine($"  after: {Counts()}");
// 500 frames of the default 0.02 s step make 10 s, the lifeTime the Bonfire prefab gets in
// SurvivalScene; Bonfire.Update asks Building to destroy the bonfire once its timer reaches 0.
Host.RunFrames(500);
Console.WriteLine($"After the bonfire's lifeTime ({building.bonfires.Count} left): {Counts()}");

Console.WriteLine();
Console.WriteLine("== Animals ==");
// Counts animals whose names start with each kind, the names of the prefabs made in SurvivalScene.
string Animals() => string.Join(", ", new[] { "Goat", "Boar", "Bear", "Wolf", "Raptor" }.Select(kind =>
    kind + " " + UnityEngine.Object.FindObjectsOfType<Animal>().Count(a => a.name.StartsWith(kind))));
while (scene.level.dayTimer > 0.01f) Host.RunFrames(1);
// The loop above runs frames until Level wraps dayTimer back to 0 at the day's end, so the counts
// start at dawn.
Console.WriteLine($"dawn, day timer {scene.level.dayTimer:0.00} s of {scene.level.dayLength} s: {Animals()}");
// 125 frames of 0.02 s are 2.5 s, a quarter of the 10 s day set in SurvivalScene.
for (int quarter = 1; quarter <= 4; quarter++)
{
    Host.RunFrames(125);
    Console.WriteLine($"day {scene.level.dayTimer / scene.level.dayLength:0.00}: {Animals()}");
}
// Runs a quarter day with the state set to Building, then restores Game.
scene.game.state = Game.GameState.Building;
Host.RunFrames(125);
Console.WriteLine($"a quarter day in Building state, day {scene.level.dayTimer / scene.level.dayLength:0.00}: {Animals()}");
scene.game.state = Game.GameState.Game;
// The goats' points parent stands at (-60, -300) with children at z -310 and -320, 10 to 30 units
// along -z from here; a turn of 180 about y makes the player's forward -z, toward them.
scene.player.transform.position = new Vector3(-60, 0, -290);
scene.player.transform.rotation = Quaternion.Euler(0, 180, 0);
Host.RunFrames(125);
Console.WriteLine($"a quarter day with the player near and facing the goats' points, day {scene.level.dayTimer / scene.level.dayLength:0.00}: {Animals()}");
Animal raptor = UnityEngine.Object.FindObjectsOfType<Animal>().First(a => a.name.StartsWith("Raptor"));
// Puts the player 5 units from the raptor, so the next lines compare a kill seen up close with one
// the player has left.
scene.player.transform.position = raptor.transform.position + new Vector3(0, 0, 5);
while (!raptor.IsDead) raptor.GetHit(50f);
// A raptor still at its prefab's 150 health (50 + 25 × 4) takes three hits of 50 to reach 0, where
// IsDead turns true; the ten frames let the scripts react.
Host.RunFrames(10);
Console.WriteLine($"A raptor hit until dead (health {raptor.health}), player beside it: still there {raptor != null}");
// Back to the starting spot and facing, far from the spawn points.
scene.player.transform.position = new Vector3(-100, 0, -100);
scene.player.transform.rotation = Quaternion.identity;
Host.RunFrames(10);
Console.WriteLine($"  player far away: still there {raptor != null}; {Animals()}");

Console.WriteLine();
Console.WriteLine("== Trees ==");
// A chunk child that carries a MeshFilter is reported as one merged far mesh; any other child is
// reported as a holder of tree children.
void Trees(string where)
{
    Console.WriteLine($"{where}, player at {scene.player.transform.position}:");
    for (int i = 0; i < scene.trees.transform.childCount; i++)
    {
        Transform child = scene.trees.transform.GetChild(i);
        MeshFilter far = child.GetComponent<MeshFilter>();
        Console.WriteLine(far != null ? $"  {child.name}: one mesh of {far.mesh.vertices.Length} vertices" : $"  {child.name}: {child.childCount} trees");
    }
    for (int i = 0; i < scene.trees.stonesParent.childCount; i++)
        Console.WriteLine($"  {scene.trees.stonesParent.GetChild(i).name}: {scene.trees.stonesParent.GetChild(i).childCount} stones");
}
Trees("At the start");
// PlayerController reckons chunks as floor(-x / 256) and floor(-z / 256): (-300, -100) gives chunk
// (1, 0), a new one, so its next Update calls TreesController.Check.
scene.Walk(-300, -100);
Trees("Walked one chunk along -x");
// TreeChunk_1_0 matches chunk (1, 0), where the player now stands; Child gives null if no child
// has that name.
Transform chunk = SurvivalScene.Child(scene.trees.transform, "TreeChunk_1_0");
GameObject felled = chunk.GetChild(0).gameObject;
string felledName = felled.name;
// The frame lets any destroy that RemoveTree queued take effect before the chunk's children are
// counted.
scene.trees.RemoveTree(felled);
Host.RunFrames(1);
Console.WriteLine($"{felledName} felled: TreeChunk_1_0 holds {chunk.childCount} trees");
// -900 gives chunk floor(900 / 256) = 3, two chunks past chunk 1.
scene.Walk(-900, -100);
Trees("Walked two chunks farther");
scene.Walk(-300, -100);
chunk = SurvivalScene.Child(scene.trees.transform, "TreeChunk_1_0");
Console.WriteLine($"Walked back: TreeChunk_1_0 rebuilt with {chunk.childCount} trees, {felledName} among them: {SurvivalScene.Child(chunk, felledName) != null}");

Console.WriteLine();
Console.WriteLine("== UI tweens ==");
UnityEngine.UI.Text text = scene.textAlpha.texts[0];
UnityEngine.UI.Image image = scene.imageAlpha.sprites[0];
// Turns a tween on for 10 frames (0.2 s at the default step), reads the value, then turns it off
// and reads again to show what switching off leaves.
void Tween(string what, Action<bool> enable, Func<string> value)
{
    enable(true);
    Host.RunFrames(10);
    string on = value();
    enable(false);
    Console.WriteLine($"{what}: after 10 frames on {on}; turned off {value()}");
}
// Each pair of tweens shares one Text or Image, so the alpha tween runs and is turned off before
// the size tween starts.
Tween("UITextTween alpha", on => scene.textAlpha.Enabled = on, () => $"alpha {text.color.a:0.00}");
Tween("UITextTween size", on => scene.textSize.Enabled = on, () => $"size {text.rectTransform.sizeDelta}");
Tween("UITween alpha", on => scene.imageAlpha.Enabled = on, () => $"alpha {image.color.a:0.00}");
Tween("UITween size", on => scene.imageSize.Enabled = on, () => $"size {image.rectTransform.sizeDelta}");

Console.WriteLine();
Console.WriteLine("== Banner ==");
scene.marketButton.onClick.Invoke();
Console.WriteLine($"Market button opened {string.Join(", ", Host.OpenedURLs)}");
// Close calls CloseBunner; the banner's activeSelf shows whether it hid itself.
scene.closeButton.onClick.Invoke();
Console.WriteLine($"Close button: banner shown {scene.banner.gameObject.activeSelf}");
