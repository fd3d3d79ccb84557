/*
 * Checks with seed 7 that the ghost cannot open the chest, that a human takes its key and a single
 * end door appears at a spawn mark, and that the keyholder escapes before the others may.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests
{
    [Fact]
    public void AHumanTakesTheKeyFromTheChestAndEscapesFirstThenTheOthers()
    {
        Play.AfterFirstDeath();
        GameObject ghost = Play.Tagged("Ghost")[0], chest = Object.FindObjectOfType<Chest>().gameObject;
        GameObject[] humans = Play.Tagged("Player");
        Play.Move(ghost, chest.transform.position);
        Play.More("run 1");
        Assert.True(chest.activeInHierarchy && Object.FindObjectOfType<EndDoor>() == null);
        Play.Move(humans[0], chest.transform.position + Vector3.right * 1.2f);
        Play.More("run 1");
        Play.Move(humans[0], chest.transform.position);
        Play.More("run 2");
        Assert.True(humans[0].GetComponent<TestMultiplayer>().hasKey);
        Assert.Null(Object.FindObjectOfType<Chest>());
        Transform door = Assert.Single(Play.All<EndDoor>()).transform;
        Assert.Contains(door.position, Play.Tagged("EndDoorSpawn").Select(m => m.transform.position));

        // Without the key, reaching the door leaves all three remaining humans tagged Player.
        Play.Move(humans[1], door.position);
        Play.More("run 2");
        Assert.Equal(3, Play.Tagged("Player").Length);
        Play.Move(humans[0], door.position);
        Play.More("run 2");
        Assert.DoesNotContain(humans[0], Play.Tagged("Player"));
        // Stepping off and back on makes a new contact, since the physics stub only reports
        // contacts as they begin.
        Play.Move(humans[1], door.position + Vector3.right * 5);
        Play.More("run 1");
        Play.Move(humans[1], door.position);
        Play.More("run 2");
        Assert.Equal(new[] { humans[2] }, Play.Tagged("Player"));
    }
}
