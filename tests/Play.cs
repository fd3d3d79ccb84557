// Plays input scripts through the start, as a player would, and reads the scene back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>Boots scene 0 and plays the lines.</summary>
    public static void Script(params string[] lines)
    {
        Runner.Boot();
        More(lines);
    }

    public static void More(params string[] lines)
    {
        foreach (string line in lines) Runner.Do(line);
    }

    /// <summary>From scene 0 through the lobby to the frame after StartGame.</summary>
    public static void ToGame(int seed)
    {
        Script("seed " + seed, "run 2", "pad 1 start", "run 1", "pad 1 a", "pad 2 a", "pad 3 a", "pad 4 a", "run 157");
    }

    public static GameObject Find(string name) { return Runner.Find(name); }

    public static T[] All<T>() { return Engine.Live().SelectMany(g => g.GetComponents<T>()).ToArray(); }
}
