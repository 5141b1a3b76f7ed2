// The start: does the engine's part for the game's scripts over the Unity stand-in in stubs/ (project
// settings, the scenes, the frames and the keys from standard input) and prints what the screen
// would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public static class Game
{
    /// <summary>What the status line shows, from the scene built last.</summary>
    public static GameObject player, cart, trolleyPresent, future;
    /// <summary>
    /// Set to the Animator on the player's Visual child. Status reads its Speed, Grounded and
    /// Jumping parameters, and prints facing from the sign of its transform's x scale.
    /// </summary>
    public static Animator animator;
    public static AudioSource engine;
    /// <summary>
    /// Intro and Level both set this. The statics outlive a scene, but objects from an earlier
    /// scene are destroyed on load, so the truth tests in Status read false for them instead of
    /// printing stale values.
    /// </summary>
    public static Camera camera;
    public static Volume vignette;
    public static RectTransform timer;
    public static TextMeshProUGUI shownText, pastTime, presentTime;

    /// <summary>Reads lines of `KEYS [FRAMES]` and prints a status line after each, until the input ends or the game quits.</summary>
    public static void Main(string[] args)
    {
        // With no argument the game opens on Intro. An unknown scene name makes LoadScene throw an
        // ArgumentException here, outside the loop's catch, so the program ends.
        Start(args.Length > 0 ? args[0] : "Intro");
        string line;
        // The loop ends when standard input runs out or a script calls Application.Quit. If the
        // quit happens during a line's frames, that line's status is still printed first.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces are ignored, a blank line prints nothing, and any words after the
            // second are ignored.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                // For example "right+space 10" holds the right arrow and space for ten frames, and
                // "- 5" holds nothing for five. A zero or negative count plays no frame but still
                // prints a status. A count too large for int throws an OverflowException, which
                // the filter below does not catch.
                Run(words[0], words.Length > 1 ? int.Parse(words[1]) : 1);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                // The filter also catches an ArgumentException that a script throws during the
                // frames, such as one from LoadScene. The frames already played stay played; only
                // this line's status is dropped.
                Console.Error.WriteLine($"Skipped '{line}': {e.Message}");
                continue;
            }
            Console.WriteLine(Status());
        }
    }

    /// <summary>Sets the project settings, then loads the scene in a first frame.</summary>
    public static void Start(string scene)
    {
        // Reset comes first: it marks every object of an earlier run destroyed and sets the clock
        // to 0, so nothing left in the statics reads as alive.
        Engine.Reset();
        LayerMask.layerNames[0] = "Default";
        LayerMask.layerNames[6] = "Player";
        // Level uses layer 7 as the past mask (pastLayerMask) and layer 8 as the present mask.
        LayerMask.layerNames[7] = "Minulost";
        LayerMask.layerNames[8] = "Soucasnost";
        // Objects on the two era layers never collide with each other, so each era's floors can
        // occupy the same space.
        Physics2D.IgnoreLayerCollision(7, 8);
        // Fresh devices and a fresh action asset, so no held key or subscribed action handler from
        // an earlier run carries over. Run reads them back through Keyboard.current and
        // InputSystem.actions.
        Keyboard.current = new Keyboard();
        Mouse.current = new Mouse();
        InputSystem.actions = new InputActionAsset();
        // LoadScene by name finds the index in this list. Level and Final share one builder; Final
        // adds the interior colours, the trolley, the cart and the ending.
        SceneManager.buildList = new List<(string, Action)> { ("Intro", Intro), ("Level", () => Level(false)), ("Final", () => Level(true)) };
        // LoadScene only records the request, and the scene is built at the end of the Frame
        // below. Its scripts therefore get Awake and Start in the next frame, the first one Run
        // plays, when the clock already reads 0.02 s.
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Holds the keys, "-" for none or names joined by "+", for the given number of frames.</summary>
    public static void Run(string keys, int frames = 1)
    {
        Keyboard kb = Keyboard.current;
        // Only these names are accepted as keys; "click" is the left mouse button.
        var buttons = new Dictionary<string, ButtonControl>
        {
            ["left"] = kb.leftArrowKey, ["right"] = kb.rightArrowKey, ["space"] = kb.spaceKey, ["shift"] = kb.shiftKey, ["g"] = kb.gKey,
            ["r"] = kb.rKey, ["enter"] = kb.enterKey, ["backspace"] = kb.backspaceKey, ["click"] = Mouse.current.leftButton,
        };
        // A trailing or doubled "+" gives an empty name, as in "left+", which the check below
        // rejects.
        string[] held = keys == "-" ? new string[0] : keys.Split('+');
        string unknown = held.FirstOrDefault(k => !buttons.ContainsKey(k));
        // The check runs before any frame, so a line with an unknown key plays no frame at all.
        if (unknown != null) throw new ArgumentException($"unknown key '{unknown}'");
        for (int i = 0; i < frames && !Application.quit; i++)
        {
            // Every button is set on each frame, so any button not named is released. Hold turns
            // changes into edges: holding space for three frames reports wasPressedThisFrame only
            // on the first.
            foreach (var (name, button) in buttons) button.Hold(held.Contains(name));
            // Move is right minus left: right alone gives 1, left alone gives -1, and both or
            // neither give 0.
            InputSystem.actions.FindAction("Move").value = new Vector2((kb.rightArrowKey.isPressed ? 1 : 0) - (kb.leftArrowKey.isPressed ? 1 : 0), 0);
            // Jump starts on the frame space goes down and is cancelled on the frame it comes up.
            // Releasing space therefore takes a later frame without it, often on a later line.
            if (kb.spaceKey.wasPressedThisFrame) InputSystem.actions.FindAction("Jump").Start();
            if (kb.spaceKey.wasReleasedThisFrame) InputSystem.actions.FindAction("Jump").Cancel();
            Engine.Frame();
        }
    }

    public static string Status()
    {
        string status = $"t={Time.time:0.00} scene={SceneManager.GetActiveScene().name}";
        // The player part needs both the player alive and MultiverseManager.instance to test true.
        // The animator, engine and timer fields it then reads come from the same Level build.
        if (player && MultiverseManager.instance)
        {
            var body = player.GetComponent<Rigidbody2D>();
            // Facing is "left" when the Visual's x scale is negative. The timer shows the present
            // text, then the past text, only while its object is active; otherwise it prints
            // "hidden".
            status += $" pos={body.position} vel={new Vector2(body.linearVelocityX, body.linearVelocityY)}"
                + $" facing={(animator.transform.localScale.x < 0 ? "left" : "right")} Speed={animator.GetFloat(Animator.StringToHash("Speed")):0.00}"
                + $" Grounded={animator.GetBool(Animator.StringToHash("Grounded"))} Jumping={animator.GetBool(Animator.StringToHash("Jumping"))}"
                + $" pitch={engine.pitch:0.00} era={MultiverseManager.now} a={MultiverseManager.instance.a:0.00}"
                + $" timer={(timer.gameObject.activeSelf ? $"'{presentTime.text}'/'{pastTime.text}'" : "hidden")}";
        }
        if (camera) status += $" camera={camera.transform.position} background={camera.backgroundColor}";
        if (vignette) status += $" vignette={vignette.weight:0.00}";
        if (shownText) status += $" text='{shownText.text}'";
        // Only Final sets cart, so this part appears in that scene alone. The cart's layer is
        // printed by name, so any layer change made to the cart shows up here.
        if (cart)
            status += $" cart={cart.transform.position}/{LayerMask.layerNames[cart.layer]} trolleyPresent={trolleyPresent.transform.position}"
                + $" disableTeleport={FinalManager.disableTeleport} future={future.activeSelf}";
        return status;
    }

    static void Intro()
    {
        camera = new GameObject("Camera").AddComponent<Camera>();
        Music();
        Audio();
        var cutsceneObject = new GameObject("Cutscene");
        cutsceneObject.AddComponent<AudioSource>();
        var cutscene = cutsceneObject.AddComponent<CutsceneManager>();
        cutscene.textPast = new[] { "Prague, 1924.", "The time engine hums." };
        cutscene.textExplosion = "Oh";
        cutscene.textPresent = new[] { "A century later." };
        cutscene.nextLevelName = "Level";
        cutscene.animator = cutsceneObject.AddComponent<Animator>();
        // shownText follows the scene built last: the cutscene's text box here, and the sign's
        // text box in Level.
        cutscene.text = shownText = Text("Cutscene text");
        cutscene.explosionClip = Clip("explosion", 1f);
    }

    /// <summary>Level, and Final with interior colours and the cart, the trolley and the ending.</summary>
    static void Level(bool final)
    {
        // Scripts get Awake in the order they are added, so the MultiverseManager comes first
        // among this scene's scripts.
        var multiverse = new GameObject("Multiverse").AddComponent<MultiverseManager>();
        Audio();
        Music();
        var vignetteObject = new GameObject("Vignette");
        vignette = vignetteObject.AddComponent<Volume>();
        // The curve rises from 0 to 1 at time 0.5 and falls back to 0 at 1. At 0.25 it gives 0.5,
        // halfway up the first segment.
        Serialized(vignetteObject.AddComponent<ShowVignette>(), ("vol", vignette), ("curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0))));

        // Edges -0.5 to 0.5 and 0 to 1 put the player's centre at (0,0.5) with a 1 by 1 box,
        // standing on the floors' top at y 0.
        player = Box("Player", "Player", -0.5f, 0, 0.5f, 1);
        var bodyCollider = player.GetComponent<BoxCollider2D>();
        // Layer 7, the past, is left out of the body collider's contacts. As built here, the
        // player therefore stands on the present's floors and meets the present's wall.
        bodyCollider.excludeLayers = LayerMask.GetMask("Minulost");
        player.AddComponent<Rigidbody2D>();
        // At local (0,-0.5), the ground check sits on the bottom edge of the player's box, at
        // world (0,0).
        var groundCheck = Child("Ground check", player, 0, -0.5f);
        var visual = Child("Visual", player, 0, 0);
        animator = visual.AddComponent<Animator>();
        var teleportCheck = Child("Teleport check", player, 0, 0);
        var teleportCheckCollider = teleportCheck.AddComponent<BoxCollider2D>();
        teleportCheckCollider.isTrigger = true;
        teleportCheck.AddComponent<TeleportChecker>();
        engine = player.AddComponent<AudioSource>();
        engine.clip = Clip("engine", 2f);
        engine.Play();
        player.AddComponent<PlayerSounds>().startSound = Clip("engine start", 1f);
        Serialized(player.AddComponent<PlayerController>(), ("groundCheck", groundCheck.transform), ("visualAnimator", animator), ("directionFlip", visual.transform));

        multiverse.present = new GameObject("Present tiles").AddComponent<TilemapRenderer>();
        multiverse.present.sharedMaterial = new Material();
        multiverse.past = new GameObject("Past tiles").AddComponent<TilemapRenderer>();
        multiverse.past.sharedMaterial = new Material();
        multiverse.presentLayerMask = LayerMask.GetMask("Soucasnost");
        multiverse.pastLayerMask = LayerMask.GetMask("Minulost");
        multiverse.playerBodyCollider = bodyCollider;
        multiverse.playerTeleportCheckCollider = teleportCheckCollider;
        timer = new GameObject("Timer").AddComponent<RectTransform>();
        // pastTime and presentTime are kept in statics here so that Status can print the timer's
        // two texts.
        Serialized(multiverse, ("debugText", Text("Debug")), ("presentEffect", new GameObject("Present effect").AddComponent<Volume>()),
            ("pastEffect", new GameObject("Past effect").AddComponent<Volume>()), ("failedTeleportSound", Clip("teleport failed", 0.5f)),
            ("successTeleportSound", Clip("teleport", 0.5f)), ("prepareTeleportSound", Clip("teleport prepare", 0.5f)),
            ("unprepareTeleportSound", Clip("teleport unprepare", 0.5f)), ("timerRT", timer), ("pastText", pastTime = Text("Past time")),
            ("presentText", presentTime = Text("Present time")));

        var rig = new GameObject("Camera rig");
        // The rig starts at the player's centre (0,0.5) with z at -10. The camera child at local
        // (0,0) shares that position until FollowCamera moves the rig.
        rig.transform.position = new Vector3(0, 0.5f, -10);
        Serialized(rig.AddComponent<FollowCamera>(), ("target", player.transform));
        var cameraObject = Child("Camera", rig, 0, 0);
        camera = cameraObject.AddComponent<Camera>();
        var background = cameraObject.AddComponent<CameraBackground>();
        background.pastExteriorColor = new Color(0.9f, 0.7f, 0.4f);
        background.presentExteriorColor = new Color(0.4f, 0.7f, 1f);
        background.pastInteriorColor = new Color(0.3f, 0.2f, 0.1f);
        background.presentInteriorColor = new Color(0.1f, 0.1f, 0.2f);
        // Only Final is an interior, so only Final uses the interior colours.
        background.isInterior = final;
        cameraObject.AddComponent<ShakeScreen>();

        foreach (var era in new[] { "Minulost", "Soucasnost" })
        {
            // Each era gets the same two floors, x -10 to 40 and 44 to 70, with their top at y 0.
            // This leaves a gap from 40 to 44 in both eras.
            Box($"Floor {era}", era, -10, -1, 40, 0);
            Box($"Far floor {era}", era, 44, -1, 70, 0);
        }
        // The wall, x 12 to 13 and up to y 8, exists only in the present. The platform at x 18 to
        // 22 exists only in the past.
        Box("Present wall", "Soucasnost", 12, 0, 13, 8);
        Box("Past platform", "Minulost", 18, 2, 22, 2.5f);
        // shownText is replaced here by the sign's text box, so Status prints the sign's text
        // rather than the cutscene's.
        var sign = Box("Sign", "Default", 3, 0, 7, 3, true);
        Serialized(sign.AddComponent<TextTutorial>(), ("textBox", shownText = Text("Sign text", "Shift travels in time")), ("writing", Clip("typing", 0.1f)));
        // The killzone trigger lies far below, y -85 to -80 across x -20 to 80, under both floors
        // and the gap between them.
        Box("Killzone", "Default", -20, -85, 80, -80, true).AddComponent<Killzone>();
        // Level leads to Final, and Final leads to "Credits".
        Box("Exit", "Default", 60, 0, 62, 3, true).AddComponent<Exit>().nextScene = final ? "Credits" : "Final";
        // Cleared so that Status shows the cart part only in Final. trolleyPresent and future are
        // read only while cart is set.
        cart = null;
        if (!final) return;

        Box("Trolley ledge", "Minulost", 25, 3, 27, 3.5f);
        // The past trolley rests on its ledge: the ledge's top and the trolley's bottom are both
        // at y 3.5. Of the two trolleys, only this one gets a Rigidbody2D.
        var trolleyPast = Box("Trolley past", "Minulost", 25.5f, 3.5f, 26.5f, 4.5f);
        trolleyPast.AddComponent<Rigidbody2D>();
        // Its present twin spans the same x, 25.5 to 26.5, and stands on the floor.
        trolleyPresent = Box("Trolley present", "Soucasnost", 25.5f, 0, 26.5f, 1);
        Serialized(new GameObject("Trolley").AddComponent<Trolley>(), ("present", trolleyPresent), ("past", trolleyPast));
        Box("Cart shelf", "Minulost", 31.5f, 2.5f, 32.5f, 3);
        // The cart sits on the shelf, whose top is at y 3, directly above the End trigger at the
        // same x, 31.5 to 32.5.
        cart = Box("Cart", "Minulost", 31.5f, 3, 32.5f, 4);
        cart.tag = "Trolley";
        cart.AddComponent<Rigidbody2D>();
        cart.AddComponent<VozikManager>();
        future = new GameObject("Future");
        // End spans y 0 to 0.9, under the shelf. It receives the Future object, whose active flag
        // Status prints.
        Serialized(Box("End", "Default", 31.5f, 0, 32.5f, 0.9f, true).AddComponent<FinalManager>(), ("future", future));
        // The blocker covers x 31 to 33, half a unit wider than End on each side.
        Box("Teleport blocker", "Default", 31, 0, 33, 0.9f, true).AddComponent<TeleportBlockerFinal>();
    }

    static void Music()
    {
        var musicObject = new GameObject("Music");
        var music = musicObject.AddComponent<MusicManager>();
        music.source = musicObject.AddComponent<AudioSource>();
        // The clips are silent, so only their lengths differ: 120 s for the main music and 60 s
        // for the victory music.
        music.mainMusic = Clip("main music", 120f);
        music.victoryMusic = Clip("victory music", 60f);
        music.explosionSound = Clip("explosion", 1f);
    }

    static void Audio()
    {
        var audioObject = new GameObject("Audio");
        audioObject.AddComponent<AudioSource>();
        audioObject.AddComponent<AudioManager>();
    }

    /// <summary>An object with a box collider between the given edges.</summary>
    static GameObject Box(string name, string layer, float left, float bottom, float right, float top, bool trigger = false)
    {
        // For the present wall (12, 0, 13, 8), the centre is (12.5,4) and the collider is 1 by 8.
        // The layer number comes from the names set in Start.
        var box = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        box.transform.position = new Vector3((left + right) / 2, (bottom + top) / 2, 0);
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(right - left, top - bottom);
        collider.isTrigger = trigger;
        return box;
    }

    static GameObject Child(string name, GameObject parent, float x, float y)
    {
        var child = new GameObject(name);
        // The parent is set before the local position. Because Transform's position adds the
        // parent's position, the child moves with its parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    static TextMeshProUGUI Text(string name, string text = "")
    {
        var textBox = new GameObject(name).AddComponent<TextMeshProUGUI>();
        textBox.text = text;
        return textBox;
    }

    /// <summary>A silent placeholder clip.</summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>Sets fields by name whatever their access, as a scene file does.</summary>
    static T Serialized<T>(T component, params (string field, object value)[] fields)
    {
        // typeof(T) is the compile-time type, so fields are looked up there, and private fields of
        // a base class are not found. A name with no matching field makes GetField return null,
        // and SetValue then throws a NullReferenceException.
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
