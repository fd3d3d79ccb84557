/*
 * Tests for a round and for the humans, driven through the Play helper, which sets up a game,
 * feeds it scripted "run" and "pad" commands, moves and burns players, and reads back tagged
 * objects and per-index sound counts. Most tests start from Play.AfterFirstDeath and then check
 * what the game shows through tags ("Player", "Dead", "Ghost"), animator flags, renderers,
 * cameras, fog objects and UI, so each assertion depends on the commands issued before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void OneSecondInOneHumanDiesIntoAGhostOnItsPadAndScreenWithTheChestAndBlood()
    {
        Play.ToGame(7);
        // Nothing is tagged Dead after 48 runs, but exactly one body and one ghost exist after the
        // 49th, so the death must happen on that step and not earlier.
        Play.More("run 48");
        Assert.Empty(Play.Tagged("Dead"));
        Play.More("run 1");
        GameObject body = Assert.Single(Play.Tagged("Dead")), ghost = Assert.Single(Play.Tagged("Ghost"));
        Assert.Equal(3, Play.Tagged("Player").Length);
        Assert.True(body.GetComponent<Animator>().GetBool("Dead"));
        Assert.All(body.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        // The body keeps its camera but disables it; the ghost's camera takes over the same
        // viewport rect, so each player's split-screen area stays where it was.
        Camera bodyView = body.transform.FindChild("Camera").camera, ghostView = ghost.transform.FindChild("Camera").camera;
        Assert.False(bodyView.enabled);
        Assert.Equal(bodyView.rect, ghostView.rect);
        Assert.Equal(body.GetComponent<TestMultiplayer>().playerNum, ghost.GetComponent<TestMultiplayer>().playerNum);
        // Worked example: a body at (10,0,5) facing +z expects its ghost at (10,1,3), two units
        // behind and one unit up.
        Assert.Equal(body.transform.position - body.transform.forward * 2 + Vector3.up, ghost.transform.position);
        Assert.Equal(new Vector3(body.transform.position.x, 0.8f, body.transform.position.z), Object.FindObjectOfType<Chest>().transform.position);
        Play.More("run 1");
        // The blood splats are checked one run after the death and are matched by their clone
        // name.
        Renderer[] splats = Play.All<Renderer>().Where(r => r.name == "BloodSplat(Clone)").ToArray();
        Assert.NotEmpty(splats);
        Assert.All(splats, s => Assert.True((s.transform.position - body.transform.position - Vector3.up).magnitude < 25 && s.material.mainTexture != null));
    }

    [Fact]
    public void AHumanWalkingIntoADoorSwingsItAwayFromThemOnceWithTheSound()
    {
        Play.AfterFirstDeath();
        GameObject human = Play.Tagged("Player")[0];
        // The door is chosen by its parent, so the parent stands for the wall opening and the
        // child leaf is the part that rotates.
        Transform leaf = Play.All<Door>().OrderBy(d => (d.transform.parent.position - human.transform.position).magnitude).First().transform;
        // inward is the unit direction from the opening toward the human, and shut is the leaf's
        // up vector before any swing, which later angles are measured against.
        Vector3 wall = leaf.parent.position, inward = (human.transform.position - wall).normalized, shut = leaf.up;
        Play.Move(human, wall + inward * 1.5f);
        Play.More("run 1");
        Play.Move(human, wall + inward * 0.55f);
        Play.More("run 60");
        // After 60 runs the leaf has turned 90 degrees, give or take one, and its right vector
        // points against inward, so it has swung away from the human.
        Assert.Equal(90, Vector3.Angle(shut, leaf.up), 1);
        Assert.True(Vector3.Dot(leaf.right, inward) < -0.99f);
        Assert.Equal(1, Play.Played(0));
        // Backing off to 3 units and walking in again must leave the door at 90 degrees and sound
        // counter 0 at one play, so an open door does not swing or play again.
        Play.Move(human, wall + inward * 3);
        Play.More("run 1");
        Play.Move(human, wall + inward * 0.55f);
        Play.More("run 60");
        Assert.Equal(90, Vector3.Angle(shut, leaf.up), 1);
        Assert.Equal(1, Play.Played(0));
    }
}

public class HumanTests
{
    /// <summary>
    /// Reads whether human's map still fogs other; the fog child is numbered from one, so playerNum
    /// 0 looks up "Fog1".
    /// </summary>
    static bool Fog(GameObject human, GameObject other)
    {
        return human.GetComponent<TestMultiplayer>().playerMap.transform.FindChild("Fog" + (other.GetComponent<TestMultiplayer>().playerNum + 1)).gameObject.activeSelf;
    }

    [Fact]
    public void TheFlashlightDrainsDimsFlickersAndChargesByAlternateShoulders()
    {
        Play.AfterFirstDeath();
        GameObject human = Play.Tagged("Player")[0];
        TestMultiplayer player = human.GetComponent<TestMultiplayer>();
        Light light = player.flashLight;
        Play.Pad(human, "rt=0.5");
        Play.More("run 50");
        Assert.True(light.enabled && light.intensity == 2);
        // With the trigger at 0.5, fifty runs leave the battery between 0.9 and 0.94.
        Assert.InRange(player.batterySlider.value, 0.9f, 0.94f);
        while (player.batterySlider.value > 0.495f) Play.More("run 1");
        Play.More("run 3");
        float dimmed = light.intensity;
        Assert.True(dimmed < 2);
        while (player.batterySlider.value > 0.245f) Play.More("run 1");
        Play.More("run 3");
        Assert.True(light.intensity < dimmed);
        bool on = false, off = false;
        while (player.batterySlider.value > 0.135f) Play.More("run 1");
        // Below 0.135 the light must be seen both on and off within 100 runs, which is how the
        // flicker is detected.
        for (int i = 0; i < 100; i++, Play.More("run 1")) { on |= light.enabled; off |= !light.enabled; }
        Assert.True(on && off);
        while (player.batterySlider.value > 0) Play.More("run 1");
        Play.More("run 1");
        Assert.False(light.enabled);
        Play.Pad(human);
        Play.More("run 1");
        Assert.True(!light.enabled && player.chargeMessage.activeSelf);
        Play.Pad(human, "lb");
        Play.More("run 1");
        Assert.True(human.GetComponent<Animator>().GetBool("Shaking"));
        // Alternating rb then lb twenty-five times, fifty presses in all, must lift an empty
        // battery to exactly 0.51 and hide the charge prompt.
        for (int i = 0; i < 25; i++) Play.More("pad " + (player.playerNum + 1) + " rb", "run 1", "pad " + (player.playerNum + 1) + " lb", "run 1");
        Assert.Equal(0.51f, player.batterySlider.value);
        Assert.False(player.chargeMessage.activeSelf);
        // Holding both shoulders together must add no charge, so only alternate presses count.
        Play.Pad(human, "lb rb");
        Play.More("run 5");
        Assert.Equal(0.51f, player.batterySlider.value);
    }

    [Fact]
    public void HumansMeetingClearEachOthersFogAndTakeTheKeyFromTheDead()
    {
        Play.AfterFirstDeath();
        GameObject[] humans = Play.Tagged("Player");
        GameObject a = humans[0], b = humans[1], c = humans[2];
        Assert.True(Fog(a, b) && Fog(b, a));
        Play.Move(a, b.transform.position + Vector3.right * 1.2f);
        Play.More("run 1");
        Assert.False(Fog(a, b) || Fog(b, a));
        Assert.True(Play.Played(1) > 0);
        // The chest was placed 0.8 above the body, so taking 0.8 off y gives the body's spot on
        // the floor.
        Vector3 chest = Object.FindObjectOfType<Chest>().transform.position - new Vector3(0, 0.8f, 0);
        // c is first moved beside the chest and only then onto it, one run apart.
        Play.Move(c, chest + Vector3.right * 1.2f);
        Play.More("run 1");
        Play.Move(c, chest);
        Play.More("run 1");
        Play.Burn(c, Play.Tagged("Ghost")[0]);
        Play.More("run 160");
        // After burning, the dead c still holds the key and is fogged again on a's map, so the fog
        // returns once a human dies.
        Assert.True(c.tag == "Dead" && c.GetComponent<TestMultiplayer>().hasKey && Fog(a, c));
        // Standing 0.9 from c's body is enough for a to take the key, and doing so clears c's key
        // and a's fog of c.
        Play.Move(a, c.transform.position + Vector3.right * 0.9f);
        Play.More("run 1");
        Assert.True(a.GetComponent<TestMultiplayer>().hasKey);
        Assert.False(c.GetComponent<TestMultiplayer>().hasKey || Fog(a, c));
    }

    [Fact]
    public void WithNoLivingHumanLeftTheGameOverShowsAndStartGoesBackToTheTitle()
    {
        Play.AfterFirstDeath();
        GameObject[] humans = Play.Tagged("Player");
        Traps fire = Play.Burn(humans[0], Play.Tagged("Ghost")[0]);
        // Each human is moved one unit below the fire trap's position; the game-over screen must
        // stay hidden while one human is still alive.
        Play.Move(humans[1], fire.transform.position - Vector3.up);
        Play.More("run 1");
        Assert.False(Play.Find("WinCondition(Clone)/GameOver").activeSelf);
        Play.Move(humans[2], fire.transform.position - Vector3.up);
        Play.More("run 2");
        Assert.True(Play.Find("WinCondition(Clone)/GameOver").activeSelf);
        // Pressing and releasing start on pad 1 returns to the title, and no Dead-tagged objects
        // remain afterwards.
        Play.More("pad 1 start", "run 1", "pad 1", "run 2");
        Assert.True(Play.Find("Menu/TitleScreen").activeInHierarchy);
        Assert.Empty(Play.Tagged("Dead"));
    }

    [Fact]
    public void TheSticksTurnAndTiltTheHumanAndSetTheWalkValuesAndTheTriggerRaisesTheMap()
    {
        Play.AfterFirstDeath();
        GameObject human = Play.Tagged("Player")[0];
        // Ten runs at rx 0.5 turn the human to 40 degrees; ry -1 tilts the camera to 45 and the
        // flashlight to 315, that is minus 45, while lt raises the map.
        Play.Pad(human, "rx=0.5 ry=-1 lx=0.25 ly=-0.75 lt=0.8");
        Play.More("run 10");
        Animator animator = human.GetComponent<Animator>();
        Assert.Equal(40, human.transform.eulerAngles.y, 2);
        Assert.Equal(45, human.transform.FindChild("Camera").localEulerAngles.x, 2);
        Assert.Equal(315, human.GetComponent<TestMultiplayer>().flashLight.transform.localEulerAngles.x, 2);
        Assert.True(animator.GetBool("MapUp") && animator.GetFloat("StrafeSpeed") == 0.25f && animator.GetFloat("MoveSpeed") == -0.75f);
        Play.Pad(human, "ry=1");
        // Twenty runs of ry 1 must stop the camera at 315, so the tilt is expected to hold at
        // minus 45 rather than keep turning.
        Play.More("run 20");
        Assert.Equal(315, human.transform.FindChild("Camera").localEulerAngles.x, 2);
        Assert.False(animator.GetBool("MapUp"));
    }
}
