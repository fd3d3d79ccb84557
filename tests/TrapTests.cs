/*
 * Tests for what a ghost does with traps: possessing, leaving and springing each trap type, the
 * fire trap's timing, the ghost's own movement and the enter prompt, and a human's flashlight beam
 * shaking a possessing ghost loose. Each test starts from Play.AfterFirstDeath, and the Spring
 * helper chains possess, a one-run full right trigger press and a release, then checks that the
 * trap was given up.
 */
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class TrapTests
{
    static Animator Spring(GameObject ghost, TrapType type)
    {
        Traps trap = Play.Possess(ghost, type);
        Play.Pad(ghost, "rt=1");
        Play.More("run 1");
        Play.Pad(ghost);
        // Springing a trap must also leave it unoccupied; the helper returns the animator on the
        // trap's parent so callers can check its state.
        Assert.False(trap.occupied);
        return trap.transform.parent.GetComponent<Animator>();
    }

    [Fact]
    public void AHumanInLitFlamesDiesIntoAGhostAndAGhostThereIsUnharmed()
    {
        Play.AfterFirstDeath();
        GameObject human = Play.Tagged("Player")[0], ghost = Play.Tagged("Ghost")[0];
        Play.Burn(human, ghost);
        Assert.Equal("Dead", human.tag);
        // The ghost count rises to two, while the ghost standing in the flames keeps its tag and
        // stays active.
        Assert.Equal(2, Play.Tagged("Ghost").Length);
        Assert.Equal("Ghost", ghost.tag);
        Assert.True(ghost.activeInHierarchy);
    }

    [Fact]
    public void TheGhostAimsPossessesLeavesAndSpringsEachKindOfTrap()
    {
        Play.AfterFirstDeath();
        GameObject ghost = Play.Tagged("Ghost")[0];
        Play.Burn(Play.Tagged("Player")[0], ghost);
        GameObject other = Play.Tagged("Ghost").Single(g => g != ghost);
        Camera view = ghost.transform.FindChild("Camera").camera;
        Traps spike = Play.Possess(ghost, TrapType.Spike);
        // Possessing blanks the ghost camera's culling mask and puts the ghost over the trap in x
        // and z.
        Assert.True(spike.occupied && view.cullingMask == 0);
        Assert.Equal(spike.transform.position.x, ghost.transform.position.x);
        Assert.Equal(spike.transform.position.z, ghost.transform.position.z);
        Play.Move(other, spike.transform.position - new Vector3(0, 0, 5));
        // A second ghost five units away pressing lt must not take a trap that is already
        // occupied.
        Play.More("pad " + (other.GetComponent<TestMultiplayer>().playerNum + 1) + " lt=1", "run 1");
        Assert.Equal(ghost.transform, spike.GetOccupiedPlayer());
        Assert.False(other.GetComponent<TestMultiplayer>().inTrap);
        Play.Pad(other);
        Play.Pad(ghost, "lt=1");
        Play.More("run 1");
        Assert.False(spike.occupied);
        // Leaving restores a mask of layers 0 and 9.
        Assert.Equal(1 | 1 << 9, view.cullingMask);

        Assert.Equal("Start", Spring(ghost, TrapType.Spike).state);
        Assert.Equal("Start", Spring(ghost, TrapType.Axe).state);
        Assert.Equal("Start", Spring(ghost, TrapType.Chandelier).state);
        // Sound counters 3 and 5 have each played once after springing the spike, axe and
        // chandelier.
        Assert.True(Play.Played(3) == 1 && Play.Played(5) == 1);
        Assert.Equal("Start", Spring(ghost, TrapType.Crusher).state);
        // The crusher's sound, counter 4, has not played 70 runs after springing but has played by
        // run 80.
        Play.More("run 70");
        Assert.Equal(0, Play.Played(4));
        Play.More("run 10");
        Assert.Equal(1, Play.Played(4));

        Play.Pad(ghost, "ly=1 rx=0.5 ry=-1");
        Play.More("run 10");
        Vector3 start = ghost.transform.position;
        Play.More("run 10");
        // Twenty runs at rx 0.5 give 80 degrees, twice the 40 a human reaches in ten, and the last
        // ten runs forward cover 2.5 to 3 units.
        Assert.Equal(80, ghost.transform.eulerAngles.y, 2);
        Assert.Equal(45, view.transform.localEulerAngles.x, 2);
        Assert.InRange((ghost.transform.position - start).magnitude, 2.5f, 3);
        Play.Pad(ghost);
        Play.More("run 1");
        GameObject prompt = ghost.GetComponent<TestMultiplayer>().EnterObjectMessage;
        // The prompt is off at about 22.3 units from the spike, the square root of 15.5 squared
        // plus 16 squared, and on at about 19.4, so its range lies between the two.
        Play.Move(ghost, spike.transform.position + new Vector3(0, 15.5f, -16));
        Play.More("run 1");
        Assert.False(prompt.activeSelf);
        Play.Move(ghost, spike.transform.position + new Vector3(0, 13.5f, -14));
        Play.More("run 1");
        Assert.True(prompt.activeSelf);
    }

    [Fact]
    public void AFireTrapBurnsForThreeSecondsAndASecondPressDoesNotExtendIt()
    {
        Play.AfterFirstDeath();
        GameObject ghost = Play.Tagged("Ghost")[0];
        Spring(ghost, TrapType.Fire);
        GameObject[] flames = Play.Find("Level").GetComponentsInChildren<Collider>().Where(c => c.tag == "Trap").Select(c => c.gameObject).ToArray();
        // Exactly two flame colliders tagged Trap are expected under Level.
        Assert.Equal(2, flames.Length);
        Play.More("run 100");
        Spring(ghost, TrapType.Fire);
        // The second press comes 100 runs after the first; the flames are still on at 145 and out
        // at 150, both counted from the first press, so the second press does not restart the
        // timer.
        Play.More("run 45");
        Assert.True(flames.All(f => f.activeSelf));
        Play.More("run 5");
        Assert.True(flames.All(f => !f.activeSelf));
    }

    [Fact]
    public void AHumansBeamRumblesThePossessingGhostAndThrowsItOutAfterThreeSeconds()
    {
        Play.AfterFirstDeath();
        GameObject ghost = Play.Tagged("Ghost")[0], human = Play.Tagged("Player")[0];
        int pad = ghost.GetComponent<TestMultiplayer>().playerNum;
        Traps trap = Play.Possess(ghost, TrapType.Spike);
        Vector3 over = ghost.transform.position;
        // The human stands eight units back and one unit below the trap, aiming the beam at it.
        Play.Move(human, trap.transform.position - new Vector3(0, 1, 8));
        Play.Pad(human, "rt=1");
        Play.More("run 10");
        // Motor 0 of the ghost's pad vibrates fully while the beam hits and stops once the human
        // turns 90 degrees or lets go of the trigger.
        Assert.Equal(1, GamePad.Vibration[pad, 0]);
        Play.Move(human, human.transform.position, 90);
        Play.More("run 1");
        Assert.Equal(0, GamePad.Vibration[pad, 0]);
        Play.Move(human, human.transform.position, 0);
        Play.More("run 10");
        Play.Pad(human);
        Play.More("run 1");
        Assert.Equal(0, GamePad.Vibration[pad, 0]);
        Play.Pad(human, "rt=1");
        // The trap is still occupied 148 runs after the trigger is pulled again, and the ghost is
        // out by run 152.
        Play.More("run 148");
        Assert.True(trap.occupied);
        Play.More("run 4");
        Assert.False(trap.occupied || ghost.GetComponent<TestMultiplayer>().inTrap);
        Assert.Equal(0, GamePad.Vibration[pad, 0]);
        // The ejected ghost lands 20 units behind the spot it held over the trap, with layers 0
        // and 9 visible again.
        Assert.Equal(over - ghost.transform.forward * 20, ghost.transform.position);
        Assert.Equal(1 | 1 << 9, ghost.transform.FindChild("Camera").camera.cullingMask);
    }
}
