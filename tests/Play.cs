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

    /// <summary>Seed 7, a few frames after Human1 died into the ghost on pad 1.</summary>
    public static void AfterFirstDeath()
    {
        ToGame(7);
        More("run 52");
    }

    public static GameObject Find(string name) { return Runner.Find(name); }

    public static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

    /// <summary>The start's move command, for this very object among those of its name.</summary>
    public static void Move(GameObject g, Vector3 p, float heading = 0)
    {
        int k = Engine.SceneObjects().Where(o => o.name == g.name).ToList().IndexOf(g) + 1;
        More("move " + g.name + "#" + k + " " + p.x + " " + p.y + " " + p.z + " " + heading);
    }

    /// <summary>Holds these controls on the pad of this player object.</summary>
    public static void Pad(GameObject player, string held = "")
    {
        More("pad " + (player.GetComponent<TestMultiplayer>().playerNum + 1) + " " + held);
    }

    /// <summary>The ghost aims at a free trap of that kind from 5 units and possesses it.</summary>
    public static Traps Possess(GameObject ghost, TrapType type)
    {
        Traps trap = All<Traps>().First(t => t.Type == type && !t.occupied);
        Move(ghost, trap.transform.position - new Vector3(0, 0, 5));
        Pad(ghost, "lt=1");
        More("run 1");
        Pad(ghost);
        More("run 1");
        return trap;
    }

    /// <summary>The ghost springs a fire trap with the human standing in it.</summary>
    public static Traps Burn(GameObject human, GameObject ghost)
    {
        Traps trap = Possess(ghost, TrapType.Fire);
        Move(human, trap.transform.position - Vector3.up);
        Pad(ghost, "rt=1");
        More("run 1");
        Pad(ghost);
        More("run 1");
        return trap;
    }

    /// <summary>How often GameAudio played sound n: door, map, compacted, blade, crusher, chandelier.</summary>
    public static int Played(int sound) { return Find("GameAudio").GetComponents<AudioSource>()[sound].playCount; }

    public static T[] All<T>() { return Engine.Live().SelectMany(g => g.GetComponents<T>()).ToArray(); }
}
