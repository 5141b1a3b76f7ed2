/*
 * Drives the game's scenes one behaviour per fact through the GameTest helpers: keys are held with
 * Run, tapped with Press or an era change is made with Switch, and then public state of the
 * player, animator, camera, texts and managers is read. Sounds and scene loads are checked by
 * counting lines in log. Start does not clear log, so tests that call Start twice keep counting
 * across both scenes. One Run frame advances 0.02 s, as the gravity check in JumpRules shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test for each job of shared/JOBS.md.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void CutsceneTypesLinesAndLoadsTheNextLevel()
    {
        Start("Intro");
        Run("-", 31);
        Assert.Equal("P", Game.shownText.text);
        // Pressing space while "Prague, 1924." is still typing shows the whole line at once.
        Press("space");
        Assert.Equal("Prague, 1924.", Game.shownText.text);
        // Together with the space press above, these make four presses, the count that sets the
        // Explosion flag in CutsceneRules; the 60 frames cover the delay before the next line
        // starts typing.
        for (int i = 0; i < 3; i++) Press("click");
        Run("-", 60);
        Press("enter");
        Assert.Equal("A century later.", Game.shownText.text);
        Press("backspace");
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RunSpeedsTowardsMoveSpeedAndFacesTheMotion()
    {
        Start("Level");
        Run("right", 50);
        // The velocity is still easing towards its target, hence the range; Speed near 1 at a
        // velocity near 10 shows the animator gets a normalised speed.
        Assert.InRange(Body.linearVelocityX, 9.5f, 10f);
        Assert.InRange(Game.animator.GetFloat(Animator.StringToHash("Speed")), 0.95f, 1f);
        Assert.True(Game.animator.GetBool(Animator.StringToHash("Grounded")));
        Run("-", 5);
        // Five frames after letting go the speed is about half, so it slows down gradually rather
        // than stopping at once.
        Assert.InRange(Body.linearVelocityX, 4.5f, 5.5f);
        Run("left", 60);
        Assert.True(Body.linearVelocityX < -9.5f);
        Assert.Equal(-1, Game.animator.transform.localScale.x);
    }

    [Fact]
    public void JumpRisesAndSetsTheAnimator()
    {
        Start("Level");
        // Idle frames let the player settle on the ground before space is held.
        Run("-", 5);
        Run("space", 20);
        Assert.True(Body.position.y > 3);
        Assert.True(Game.animator.GetBool(Animator.StringToHash("Jumping")));
        Assert.False(Game.animator.GetBool(Animator.StringToHash("Grounded")));
    }

    [Fact]
    public void EraSwitchFadesAndSwapsEraAndHitboxes()
    {
        Start("Level");
        Switch();
        Assert.Equal(TimeEra.past, MultiverseManager.now);
        // a is 0 in the past and 1 in the present, and the body collider then excludes the other
        // era's layers.
        Assert.Equal(0, Multiverse.a);
        Assert.Equal(Multiverse.presentLayerMask.value, Multiverse.playerBodyCollider.excludeLayers.value);
        Assert.Equal(0, Multiverse.present.sharedMaterial.color.a);
        Assert.Equal(1, Multiverse.past.sharedMaterial.color.a);
        // Prefixes from the stub's "sound {name} pitch=" format: "sound teleport pitch" only
        // matches a clip named exactly teleport.
        Assert.Equal(1, Count("sound teleport prepare"));
        Assert.Equal(1, Count("sound teleport pitch"));
    }

    [Fact]
    public void PeekShowsBothErasAndFadesBack()
    {
        Start("Level");
        Run("g", 60);
        // Holding g stops a halfway; after release it returns to 1 with no change of era.
        Assert.Equal(0.5f, Multiverse.a, 3);
        Run("-", 60);
        Assert.Equal(1, Multiverse.a);
        Assert.Equal(TimeEra.present, MultiverseManager.now);
        Assert.Equal(Multiverse.pastLayerMask.value, Multiverse.playerBodyCollider.excludeLayers.value);
    }

    [Fact]
    public void TimerPanelShowsOnceTheEraIsSet()
    {
        Start("Level");
        Run("-", 5);
        // The panel stays hidden until the first switch; the two time texts start with different
        // prefixes, and in the past the present time is transparent.
        Assert.False(Game.timer.gameObject.activeSelf);
        Switch();
        Assert.True(Game.timer.gameObject.activeSelf);
        Assert.StartsWith("T+A+1.", Game.presentTime.text);
        Assert.StartsWith("T-B+1.", Game.pastTime.text);
        Assert.Equal(0, Game.presentTime.color.a);
        Assert.Equal(-0.95f, Game.timer.anchorMin.x, 3);
    }

    [Fact]
    public void RestartReloadsTheSceneInThePresent()
    {
        Start("Level");
        Switch();
        Run("right", 20);
        Press("r");
        Assert.Equal(TimeEra.present, MultiverseManager.now);
        Assert.Equal(0, Body.position.x);
        // One load comes from Start and one from the restart, since log keeps every line.
        Assert.Equal(2, Count("Loaded scene Level"));
    }

    [Fact]
    public void ExitLoadsTheNextSceneInThePresent()
    {
        Start("Level");
        Switch();
        Place(58, 0.5f);
        Run("right", 20);
        Assert.Equal("Final", SceneManager.GetActiveScene().name);
        // The era is checked one frame after the load, the first frame run in the new scene.
        Run("-");
        Assert.Equal(TimeEra.present, MultiverseManager.now);
        Start("Level");
        // Sending the exit to Intro shows that the scene name comes from the nextScene field.
        GameObject.Find("Exit").GetComponent<Exit>().nextScene = "Intro";
        Place(58, 0.5f);
        Run("right", 20);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CameraEasesToThePlayerShiftedAheadByTheInput()
    {
        Start("Level");
        Run("right", 40);
        float ahead = Game.camera.transform.position.x - Body.position.x;
        // While running right the camera leads the player by 2 to 5 units, then settles on the
        // player after 100 idle frames.
        Assert.InRange(ahead, 2f, 5f);
        Run("-", 100);
        Assert.Equal(Body.position.x, Game.camera.transform.position.x, 1);
    }

    [Fact]
    public void BackgroundBlendsTheColoursOfTheCameraKindByEra()
    {
        Start("Level");
        Run("-");
        var background = Game.camera.GetComponent<CameraBackground>();
        Assert.Equal(background.presentExteriorColor, Game.camera.backgroundColor);
        Switch();
        Assert.Equal(background.pastExteriorColor, Game.camera.backgroundColor);
        // Level shows the exterior colours and Final the interior ones; Final begins in the past,
        // so its first colour is pastInteriorColor.
        Start("Final");
        Run("-", 60);
        background = Game.camera.GetComponent<CameraBackground>();
        Assert.Equal(background.pastInteriorColor, Game.camera.backgroundColor);
        Switch();
        Assert.Equal(background.presentInteriorColor, Game.camera.backgroundColor);
    }

    [Fact]
    public void SignTypesWhileThePlayerIsInsideAndErasesAfter()
    {
        Start("Level");
        Place(5, 0.5f);
        // x 5 is inside the sign: 30 frames show its first 10 characters and two typing sounds; at
        // x 9 the text shrinks and after 30 frames it is gone.
        Run("-", 30);
        Assert.Equal("Shift travels in time".Substring(0, 10), Game.shownText.text);
        Assert.Equal(2, Count("sound typing"));
        Place(9, 0.5f);
        Run("-", 10);
        Assert.InRange(Game.shownText.text.Length, 1, 9);
        Run("-", 20);
        Assert.Equal("", Game.shownText.text);
        Assert.Equal(0, Game.shownText.color.a);
    }

    [Fact]
    public void EnginePitchWobblesInTheRangeOfTheMode()
    {
        Start("Level");
        Run("-", 100);
        Assert.Equal(1, Count("sound engine start"));
        // Idle pitch stays between 0.85 and 0.92; running switches the mode to Moving and raises
        // it.
        Assert.InRange(Game.engine.pitch, 0.85f, 0.92f);
        float idle = Game.engine.pitch;
        Run("right", 100);
        Assert.Equal(PlayerSound.Moving, PlayerSounds.soundMode);
        Assert.True(Game.engine.pitch > idle + 0.01f);
    }

    [Fact]
    public void OneShotSoundGetsItsOwnSourceUntilTheClipEnds()
    {
        Start("Level");
        Run("-", 60);
        // The stub gives the clip a length of 44100 / 44100 = 1 s; at pitch 0.5 it lasts 2 s, or
        // 100 frames of 0.02 s, so the extra source is still there after 99 frames and gone after
        // 101.
        AudioManager.Play(AudioClip.Create("test", 44100, 1, 44100, false), 0.5f, 0f);
        var source = GameObject.Find("Audio").GetComponents<AudioSource>()[1];
        Assert.Equal(0.5f, source.pitch);
        // The volume is not asserted exactly, only within 0.85 to 1.15.
        Assert.InRange(source.volume, 0.85f, 1.15f);
        Assert.Equal(1, Count("sound test pitch=0.50"));
        Run("-", 98);
        Assert.Equal(2, GameObject.Find("Audio").GetComponents<AudioSource>().Length);
        Run("-", 2);
        Assert.Single(GameObject.Find("Audio").GetComponents<AudioSource>());
    }

    [Fact]
    public void MusicLivesAcrossScenesAndTheEndingPlaysVictory()
    {
        Start("Intro");
        Run("-");
        var music = MusicManager.instance;
        SceneManager.LoadScene("Final");
        Run("-", 3);
        // Loading Final keeps the same MusicManager and does not play the main music again.
        Assert.Same(music, MusicManager.instance);
        Assert.Equal(1, Count("sound main music"));
        Assert.Null(music.source.clip);
        FinalManager.instance.PlayEnd();
        Assert.Equal("victory music", music.source.clip.name);
        Assert.Equal(1, Count("sound explosion"));
    }

    [Fact]
    public void FinalLevelCartTrolleyBlockerAndEnding()
    {
        Start("Final");
        Run("-", 60);
        Assert.Equal(TimeEra.past, MultiverseManager.now);
        Assert.False(Game.future.activeSelf);
        // Run sits in the increment, so the position is checked before each of five frames, not
        // after the last.
        for (int i = 0; i < 5; i++, Run("-"))
            Assert.Equal(new Vector3(26, 0.5f, 0), Game.trolleyPresent.transform.position);
        var cart = Game.cart.GetComponent<Rigidbody2D>();
        Place(32, 0.5f);
        Switch();
        // Final starts in the past, so this switch leads to the present: there the cart sits at y
        // 1.5 on layer Soucasnost with gravityScale 1000000; after switching back it is at y 3.5
        // on Minulost with gravityScale 1.
        Assert.Equal(new Vector2(32, 1.5f), cart.position);
        Assert.Equal(LayerMask.NameToLayer("Soucasnost"), Game.cart.layer);
        Assert.Equal(1000000, cart.gravityScale);
        Switch();
        Assert.Equal(new Vector2(32, 3.5f), cart.position);
        Assert.Equal(LayerMask.NameToLayer("Minulost"), Game.cart.layer);
        Assert.Equal(1, cart.gravityScale);
        Place(36, 0.5f);
        Switch();
        // Switching at x 36 plays the ending; the switch after it fails because teleporting is
        // then disabled.
        Assert.True(Game.future.activeSelf);
        Assert.True(FinalManager.disableTeleport);
        Assert.StartsWith("Final time: ", Game.presentTime.text);
        Assert.Equal(1, Count("sound victory music"));
        Switch();
        Assert.Equal(TimeEra.present, MultiverseManager.now);
        Assert.Equal(1, Count("sound teleport failed"));
    }

    [Fact]
    public void TeleportCheckFlagFollowsTheOverlap()
    {
        Start("Level");
        Switch();
        Place(12.5f, 0.5f);
        Run("-", 2);
        var flag = GameObject.Find("Teleport check").GetComponent<TeleportChecker>();
        // x 12.5 is the spot where BlockedLandingAbortsTheSwitch is refused; two frames let the
        // trigger messages arrive.
        Assert.True(flag.CollidesInOtherTimeline);
        Place(15, 0.5f);
        Run("-");
        Assert.False(flag.CollidesInOtherTimeline);
    }
}
