using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The scripts keep static state across scenes, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the start's scenes with the scripts' static state at its first values, and drives them by keys.</summary>
public abstract class GameTest
{
    protected readonly List<string> log = new List<string>();

    protected void Start(string scene)
    {
        MultiverseManager.now = TimeEra.present;
        MultiverseManager.hasShifted = false;
        MultiverseManager.timer = 0;
        FinalManager.isFinal = false;
        FinalManager.disableTeleport = false;
        MusicManager.instance = null;
        PlayerSounds.soundMode = PlayerSound.Idle;
        Debug.output = log.Add;
        Game.Start(scene);
    }

    protected static void Run(string keys, int frames = 1) => Game.Run(keys, frames);

    protected static void Press(string key)
    {
        Run(key);
        Run("-");
    }

    protected static Rigidbody2D Body => Game.player.GetComponent<Rigidbody2D>();
    protected static MultiverseManager Multiverse => MultiverseManager.instance;

    protected static void Place(float x, float y) => Game.player.transform.position = new Vector3(x, y, 0);

    /// <summary>Switches era and waits out the fade.</summary>
    protected static void Switch()
    {
        Run("shift");
        Run("-", 60);
    }

    protected int Count(string line) => log.FindAll(l => l.StartsWith(line)).Count;
}
