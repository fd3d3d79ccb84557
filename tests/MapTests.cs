/*
 * Reads the built map back as a grid and checks, for seeds 7 and 12, that it is connected and
 * consistent, that each human starts in its own quadrant with the other players' fog shown, and
 * that a seed repeats its map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    static readonly Point2D[] Dirs = { Point2D.Up, Point2D.Down, Point2D.Right, Point2D.Left };

    static Dictionary<Point2D, Room> Map()
    {
        // Rooms sit 10 units apart, so a room at x 20, z -10 gets key (2, -1); two rooms rounding
        // to one key would make ToDictionary throw.
        return Play.All<Room>().ToDictionary(r => new Point2D(Mathf.RoundToInt(r.transform.position.x / 10), Mathf.RoundToInt(r.transform.position.z / 10)));
    }

    [Theory]
    [InlineData(7)]
    [InlineData(12)]
    public void StartGameBuildsOneConnectedMapWithNoOpenSideFacingAClosedOne(int seed)
    {
        Play.ToGame(seed);
        Dictionary<Point2D, Room> map = Map();
        foreach (KeyValuePair<Point2D, Room> room in map)
            for (int i = 0; i < 4; i++)
                if (room.Value.GetIsDirOpen(i))
                    Assert.True(map.ContainsKey(room.Key + Dirs[i]) && map[room.Key + Dirs[i]].GetIsInverseOpen(i), room.Value.name + " side " + i);
        // The first loop already proved that every open side leads to a room, so map[p] below
        // never misses.
        HashSet<Point2D> reached = new HashSet<Point2D> { map.Keys.First() };
        for (Queue<Point2D> todo = new Queue<Point2D>(reached); todo.Count > 0;)
        {
            Point2D p = todo.Dequeue();
            for (int i = 0; i < 4; i++)
                if (map[p].GetIsDirOpen(i) && reached.Add(p + Dirs[i])) todo.Enqueue(p + Dirs[i]);
        }
        Assert.Equal(map.Count, reached.Count);
    }

    [Fact]
    public void StartGameCreatesTheHumansInTheirQuadrantsAndTheWinConditionAndTheSameSeedTheSameMap()
    {
        Play.ToGame(12);
        string[] first = Play.All<Room>().Select(r => r.name).ToArray();
        Assert.True(Play.Find("MapCamera").camera.enabled);
        Assert.NotNull(Object.FindObjectOfType<WinningScript>());
        Vector3[] quadrants = { new Vector3(1, 0, 1), new Vector3(-1, 0, 1), new Vector3(1, 0, -1), new Vector3(-1, 0, -1) };
        for (int i = 0; i < 4; i++)
        {
            TestMultiplayer human = Play.Find("Human" + (i + 1) + "(Clone)").GetComponent<TestMultiplayer>();
            Assert.Equal(i, human.playerNum);
            // An angle under 45 degrees from the diagonal, e.g. (1,0,1) for Human1, puts the start
            // inside that quadrant around the origin.
            Assert.True(Vector3.Angle(quadrants[i], human.transform.position) < 45);
            for (int k = 0; k < 4; k++) Assert.Equal(k != i, human.playerMap.transform.FindChild("Fog" + (k + 1)).gameObject.activeSelf);
        }
        Play.ToGame(12);
        Assert.Equal(first, Play.All<Room>().Select(r => r.name));
    }
}
