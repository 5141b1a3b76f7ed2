/*
 * Covers the edge cases of cutscene input, jumping, era switching and level exits with the same
 * helpers as JobTests, mostly by finding the frame or place where behaviour changes and checking
 * one case on each side of it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class CutsceneRules : GameTest
{
    [Fact]
    public void ExplosionIgnoresPressesThenStartsTheNextLineLate()
    {
        Start("Intro");
        for (int i = 0; i < 4; i++) Press("space");
        Assert.True(GameObject.Find("Cutscene").GetComponent<Animator>().GetBool(Animator.StringToHash("Explosion")));
        Assert.Equal(1, Count("sound explosion"));
        // The fifth press, made during the explosion, is ignored; the next line starts only about
        // 40 frames later, and the text is empty again before "A" begins.
        Press("space");
        Assert.Equal("", Game.shownText.text);
        Run("-", 40);
        Assert.Equal("Oh", Game.shownText.text);
        Run("-", 50);
        Assert.Equal("", Game.shownText.text);
        Run("-", 30);
        Assert.Equal("A", Game.shownText.text);
    }
}

public class JumpRules : GameTest
{
    static bool Grounded => Game.animator.GetBool(Animator.StringToHash("Grounded"));

    [Fact]
    public void PressShortlyBeforeLandingIsKept()
    {
        // After the jump peaks the loop waits until the player falls below height; 12 frames of
        // space pressed from 1.2 still jump on landing, while pressed from 2.5 they are lost.
        foreach (var (height, jumps) in new[] { (1.2f, true), (2.5f, false) })
        {
            Start("Level");
            Run("-", 3);
            Run("space", 30);
            while (Body.linearVelocityY > 0 || Body.position.y > height) Run("-");
            Run("space", 12);
            Assert.Equal(jumps, Body.linearVelocityY > 0);
        }
    }

    [Fact]
    public void CoyoteTimeAllowsAJumpJustAfterLeavingTheGround()
    {
        // The player runs off the ledge at 39.5; a jump 1 frame after leaving the ground works, 6
        // frames (0.12 s) after it does not.
        foreach (var (late, jumps) in new[] { (1, true), (6, false) })
        {
            Start("Level");
            Run("-", 3);
            Place(39.5f, 0.5f);
            while (Grounded) Run("right");
            Run("right", late);
            Run("right+space");
            Assert.Equal(jumps, Body.linearVelocityY > 0);
        }
    }

    [Fact]
    public void LettingGoWhileRisingCutsTheSpeedOnce()
    {
        Start("Level");
        Run("-", 3);
        Run("space", 10);
        float rising = Body.linearVelocityY;
        Run("-");
        // Worked: letting go halves the rising speed and one gravity step then subtracts 9.81 ×
        // 0.02 = 0.1962; a second release only loses the gravity step.
        Assert.Equal(rising * 0.5f - 9.81f * 0.02f, Body.linearVelocityY, 3);
        Run("space");
        rising = Body.linearVelocityY;
        Run("-");
        Assert.Equal(rising - 9.81f * 0.02f, Body.linearVelocityY, 3);
    }

    [Fact]
    public void OnlyGroundOfTheCurrentEraCounts()
    {
        Start("Level");
        Switch();
        // At (20, 3) there is ground in the past; 56 frames after shift, still short of the fade,
        // the player has already dropped through it.
        Place(20, 3);
        Run("-", 5);
        Assert.True(Grounded);
        Assert.Equal(3, Body.position.y, 3);
        Run("shift");
        Run("-", 55);
        Assert.True(Body.position.y < 2.9f);
        Assert.False(Grounded);
    }
}

public class SwitchRules : GameTest
{
    void AssertAborted(TimeEra era)
    {
        Run("shift");
        // The effects are checked 42 frames after shift, while the vignette and shake are still
        // running.
        Run("-", 41);
        Assert.Equal(era, MultiverseManager.now);
        // Casting the era to float gives the a that the era keeps after the switch is refused.
        Assert.Equal((float)era, Multiverse.a);
        Assert.Equal(era == TimeEra.past ? Multiverse.presentLayerMask.value : Multiverse.pastLayerMask.value, Multiverse.playerBodyCollider.excludeLayers.value);
        Assert.Equal(1, Count("sound teleport failed"));
        Assert.True(Game.vignette.weight > 0);
        Assert.True(ShakeScreen.instance.shakeDuration > 0);
        Assert.NotEqual(0, Game.camera.transform.localPosition.magnitude);
    }

    [Fact]
    public void BlockedLandingAbortsTheSwitch()
    {
        Start("Level");
        Switch();
        Place(12.5f, 0.5f);
        AssertAborted(TimeEra.past);
    }

    [Fact]
    public void FinalLockAbortsTheSwitch()
    {
        Start("Level");
        // Setting the lock directly refuses a switch even outside the final scene.
        FinalManager.disableTeleport = true;
        AssertAborted(TimeEra.present);
    }
}

public class LevelRules : GameTest
{
    [Fact]
    public void ExitWithoutSceneNameDoesNothingAndAFailedLoadIsLogged()
    {
        Start("Level");
        GameObject.Find("Exit").GetComponent<Exit>().nextScene = "";
        Place(58, 0.5f);
        Run("right", 20);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Start("Final");
        Place(58, 0.5f);
        Run("right", 20);
        Assert.Equal("Final", SceneManager.GetActiveScene().name);
        // Only the Final exit logs a failed load; the empty name in Level logs nothing.
        Assert.Equal(1, Count("Exit couldn't load scene."));
    }

    [Fact]
    public void FallingIntoThePitSnapsTheCameraThenTheKillzoneRestarts()
    {
        Start("Level");
        Place(42, 0.5f);
        Run("-", 180);
        Vector2 camera = Game.camera.transform.position;
        // In the pit the camera ends 8.5 units from the player instead of following, and the
        // killzone restarts Level.
        Assert.Equal(8.5f, Vector2.Distance(camera, Body.position), 3);
        Run("-", 40);
        Assert.Equal(2, Count("Loaded scene Level"));
        Assert.Equal(0, Body.position.x);
    }

    [Fact]
    public void RestartAfterTheEndingQuits()
    {
        Start("Final");
        Run("-", 60);
        FinalManager.instance.PlayEnd();
        Run("r");
        Assert.True(Application.quit);
        // After the ending, r quits the application instead of reloading.
        Assert.Equal(1, Count("Application.Quit"));
    }
}
