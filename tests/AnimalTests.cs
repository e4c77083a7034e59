/*
 * Runs a freshly built scene frame by frame and checks when animals show up, hide and are cleared:
 * goats follow a daily curve, their spawning reacts to the game state and to where the player
 * stands and looks, and a killed raptor stays until the player walks away, after which raptors are
 * back to three.
 */
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;

public class AnimalTests
{
    readonly SurvivalScene scene = SurvivalScene.Build();

    /// <summary>
    /// Each test gets its own scene from the field initializer, and one frame is run before any
    /// test body acts on it.
    /// </summary>
    public AnimalTests() => Host.RunFrames(1);

    // The goats' curve rises from 0 at dawn to 1 at midday and falls back to 0 at night.
    Animal[] Goats() => Object.FindObjectsOfType<Animal>().Where(a => a.name.StartsWith("Goat")).ToArray();

    [Fact]
    public void AnimalsComeAsTheCurveRisesAndAreHiddenAsItFalls()
    {
        Host.RunFrames(150);
        Assert.Equal(2, Goats().Length);
        Host.RunFrames(100);
        Assert.Equal(3, Goats().Length);
        Animal[] midday = Goats();
        Host.RunFrames(249);
        Assert.Empty(Goats());
        // The midday goats are only hidden: FindObjectsOfType skips inactive objects, yet none of
        // them compares equal to null, so none was destroyed.
        Assert.All(midday, goat => Assert.False(goat == null));
    }

    [Fact]
    public void PointsChangeOnlyInGameStateAndFarFromOrBehindThePlayer()
    {
        scene.game.state = Game.GameState.Building;
        Host.RunFrames(200);
        Assert.Empty(Goats());
        scene.game.state = Game.GameState.Game;
        scene.player.transform.position = new Vector3(-60, 0, -290);
        scene.player.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Standing at (-60, 0, -290) with a yaw of 180 brings no goats in 30 frames, while turning
        // back to identity brings all three within 3 frames.
        Host.RunFrames(30);
        Assert.Empty(Goats());
        scene.player.transform.rotation = Quaternion.identity;
        Host.RunFrames(3);
        Assert.Equal(3, Goats().Length);
    }

    [Fact]
    public void ADeadAnimalIsClearedOnceThePlayerIsFarFromIt()
    {
        Animal raptor = Object.FindObjectsOfType<Animal>().First(a => a.name.StartsWith("Raptor"));
        scene.player.transform.position = raptor.transform.position + new Vector3(0, 0, 5);
        raptor.GetHit(100f);
        // The raptor needs two hits of 100 to die.
        Assert.False(raptor.IsDead);
        raptor.GetHit(100f);
        Assert.True(raptor.IsDead);
        Host.RunFrames(6);
        // Six frames after death, with the player 5 units away, the body remains; moving the
        // player to (-100, 0, -100) has it destroyed within 3 frames, and 3 more bring the raptor
        // count back to three.
        Assert.False(raptor == null);
        scene.player.transform.position = new Vector3(-100, 0, -100);
        Host.RunFrames(3);
        Assert.True(raptor == null);
        Host.RunFrames(3);
        Assert.Equal(3, Object.FindObjectsOfType<Animal>().Count(a => a.name.StartsWith("Raptor")));
    }
}
