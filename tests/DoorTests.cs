/*
 * With seed 7, collects the midpoint of every open room side, 5 units from the room centre, and
 * checks that each distinct midpoint holds exactly one door whose parent faces along the line from
 * the nearest room.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DoorTests
{
    [Fact]
    public void EveryWallBetweenTwoOpenRoomsGetsExactlyOneDoorFacingOutward()
    {
        Play.ToGame(7);
        Play.More("run 2");
        List<Door> doors = Play.All<Door>().ToList();
        Room[] rooms = Play.All<Room>();
        Point2D[] dirs = { Point2D.Up, Point2D.Down, Point2D.Right, Point2D.Left };
        List<Vector3> walls = new List<Vector3>();
        foreach (Room room in rooms)
            for (int i = 0; i < 4; i++)
                if (room.GetIsDirOpen(i))
                    walls.Add(room.transform.position + new Vector3(dirs[i].x * 5, 0, dirs[i].y * 5));
        // Two open rooms sharing a wall add the same point twice, so Distinct leaves one per wall.
        Assert.Equal(walls.Distinct().Count(), doors.Count);
        foreach (Vector3 wall in walls.Distinct())
        {
            Door door = Assert.Single(doors, d => (d.transform.parent.position - wall).magnitude < 0.01f);
            Vector3 outward = door.transform.parent.position - rooms.OrderBy(r => (r.transform.position - wall).magnitude).First().transform.position;
            Assert.True(Vector3.Angle(door.transform.parent.forward, outward) < 0.1f || Vector3.Angle(door.transform.parent.forward, -outward) < 0.1f);
        }
    }
}
