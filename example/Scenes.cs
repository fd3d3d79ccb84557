// The scenes of the game, built in code as the engine would load them from its scene files, which
// are not in the repo: the objects, components and references that the scripts use. Art, sound
// and animations are blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Layer indices given out below: Ragdoll goes to each human's pelvis and spine, and GhostTrap
    /// goes to every trap's Plane.
    /// </summary>
    const int Ragdoll = 8, GhostTrap = 9;

    /// <summary>
    /// Scene 0 holds only a Boot object, whose LoadGameScene asks for scene 1 in Awake. Engine.Load
    /// awakens it only after building the scene, so that request stays pending, and scene 1
    /// replaces scene 0 at the end of the first run frame.
    /// </summary>
    public static void Register()
    {
        Engine.Scene(0, () => new GameObject("Boot").AddComponent<LoadGameScene>());
        Engine.Scene(1, Game);
    }

    /// <summary>
    /// The parent is set before localPosition, so x, y and z are measured from the parent and not
    /// from the world origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// An inactive object is skipped by Engine.Awaken and left out of Engine.Live, so it gets no
    /// Awake or frame messages until it is activated.
    /// </summary>
    static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Each (name, value) pair goes through Engine.Set. That call reaches private fields of base
    /// types too, and it throws MissingFieldException when no type in the chain has that name, so a
    /// misspelt field stops the scene build.
    /// </summary>
    static T Add<T>(GameObject g, params (string, object)[] fields) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        foreach ((string field, object value) in fields) Engine.Set(c, field, value);
        return c;
    }

    static GameObject Box(GameObject g, float x, float y, float z, bool trigger = false)
    {
        Add<Collider>(g, ("size", new Vector3(x, y, z)), ("isTrigger", trigger));
        return g;
    }

    static void Game()
    {
        GameObject menu = new GameObject("Menu");
        GameObject title = Child(menu, "TitleScreen");
        GameObject ready = Hidden(Child(menu, "ReadyScreen"));
        MainMenuScript menuScript = Add<MainMenuScript>(menu,
            ("timerText", Child(ready, "TimerText").AddComponent<Text>()),
            ("playerReadyList", Child(ready, "PlayerReadyList").AddComponent<Text>()),
            ("readyScreen", ready), ("currentScreen", title));
        Child(title, "QuitButton").AddComponent<Button>().onClick = menuScript.QuitApplication;
        Child(title, "ExitButton").AddComponent<Button>().onClick = menuScript.ExitGame;

        GameObject mapCamera = new GameObject("MapCamera");
        mapCamera.AddComponent<Camera>().enabled = false;

        GameObject audio = new GameObject("GameAudio");
        GameAudio gameAudio = audio.AddComponent<GameAudio>();
        // Each name must be a field of GameAudio. Each one gets its own AudioSource, six in all,
        // so their play counts can be told apart.
        foreach (string sound in new[] { "doorOpen", "mapIncreased", "playerCompacted", "bladeSwing", "crusher", "chandelierFall" })
            Engine.Set(gameAudio, sound, audio.AddComponent<AudioSource>());

        GameObject door = Engine.Prefab(new GameObject("Door"));
        // Door tells the sides apart by its up axis and swings about its forward axis: up lies level,
        // forward upright through the hinge, and the leaf reaches 2 units along its right axis.
        GameObject panel = Box(Child(door, "Panel", -1, 1.5f), 2, 0.2f, 3, true);
        // The panel's origin is the hinge, at x -1 of the door. A centre 1 unit along the panel's
        // right axis makes the 2-unit box run from the hinge to 2 units out.
        panel.GetComponent<Collider>().center = new Vector3(1, 0, 0);
        // Euler(90, 0, 0) turns the panel's up (0, 1, 0) onto (0, 0, 1) and its forward (0, 0, 1)
        // onto (0, -1, 0).
        panel.transform.localRotation = Quaternion.Euler(90, 0, 0);
        panel.AddComponent<Door>();

        // Every combination of two or more open sides (dead ends are the end caps' part); each room
        // holds a trap and an end door mark.
        List<Room> rooms = new List<Room>();
        // The test keeps values with at least two bits set. For example, 6 gives 6 & 5 = 4 and is
        // kept as "Room DR", while 8 gives 8 & 7 = 0 and is dropped. From 3 to 15 only 4 and 8
        // fall out, leaving 11 rooms.
        for (int sides = 3; sides < 16; sides++)
            if ((sides & (sides - 1)) != 0)
            {
                Room room = RoomPrefab(sides, door);
                // Trap types go 0 to 4 in turn by room index, so over the 11 rooms type 0 comes
                // three times and each other type twice.
                Trap(room.gameObject, (TrapType)(rooms.Count % 5));
                Child(room.gameObject, "EndDoorSpawn", -2.5f, 0, -2.5f).tag = "EndDoorSpawn";
                rooms.Add(room);
            }
        // endCaps[i] is put in direction i (up, down, right, left) of an open room, so it opens back.
        Room[] endCaps = { RoomPrefab(2, door), RoomPrefab(1, door), RoomPrefab(8, door), RoomPrefab(4, door) };
        // "Room D".Substring(4) keeps the space, so the cap that opens down is renamed "Cap D".
        foreach (Room cap in endCaps) cap.name = "Cap" + cap.name.Substring(4);

        GameObject ghost = Engine.Prefab(Box(new GameObject("Ghost") { tag = "Ghost" }, 1, 1, 1));
        ghost.AddComponent<Rigidbody>();
        Child(ghost, "Camera", 0, 0.5f).AddComponent<Camera>();
        Add<TestMultiplayer>(ghost,
            ("EnterObjectMessage", Hidden(Child(ghost, "EnterMessage"))),
            ("UseObjectMessage", Hidden(Child(ghost, "UseMessage"))));

        GameObject splat = Engine.Prefab(new GameObject("BloodSplat"));
        splat.AddComponent<Renderer>().sharedMaterial = new Material { name = "Blood" };
        GameObject death = Engine.Prefab(new GameObject("Death"));
        Add<BloodSplatter>(death, ("bloodSplatterPrefab", splat),
            ("bloodImages", new Texture[] { new Texture { name = "Blood1" }, new Texture { name = "Blood2" }, new Texture { name = "Blood3" } }));

        GameObject[] humans = new GameObject[4];
        for (int i = 0; i < 4; i++) humans[i] = Human(i, ghost, death);

        // The Chest component is only added later, inside Level's field list. Level's chestPrefab
        // is that component, not the object.
        GameObject chest = Engine.Prefab(Box(new GameObject("Chest"), 1, 1, 1, true));
        GameObject endDoor = Engine.Prefab(Box(new GameObject("EndDoor"), 2, 3, 1, true));
        endDoor.AddComponent<EndDoor>();
        GameObject win = Engine.Prefab(new GameObject("WinCondition"));
        Add<WinningScript>(win, ("gameOverScreen", Hidden(Child(win, "GameOver")).AddComponent<Canvas>()));

        // Every reference here except mapCamera is a prefab kept out of the scene by
        // Engine.Prefab. Menu, MapCamera, GameAudio and Level are the scene's only root objects.
        Level level = Add<Level>(new GameObject("Level"), ("rooms", rooms.ToArray()), ("endCaps", endCaps),
            ("playerPrefabs", humans), ("ghostPrefab", ghost), ("chestPrefab", chest.AddComponent<Chest>()),
            ("endDoorPrefab", endDoor), ("mapCamera", mapCamera), ("winCondition", win));
        menuScript.StartScript = level;
    }

    /// <summary>sides: 1 up, 2 down, 4 right, 8 left, added together.</summary>
    static Room RoomPrefab(int sides, GameObject door)
    {
        // The letters follow the bit order U, D, R, L: sides 13 (1 + 4 + 8) gives "Room URL".
        string name = "Room " + ((sides & 1) != 0 ? "U" : "") + ((sides & 2) != 0 ? "D" : "") + ((sides & 4) != 0 ? "R" : "") + ((sides & 8) != 0 ? "L" : "");
        GameObject room = Engine.Prefab(new GameObject(name));
        Room script = Add<Room>(room, ("top", (sides & 1) != 0), ("bot", (sides & 2) != 0), ("right", (sides & 4) != 0), ("left", (sides & 8) != 0),
            ("spawnDoor", true), ("doorPrefab", door));
        Box(Child(room, "Floor", 0, -0.1f), 10, 0.2f, 10);
        return script;
    }

    /// <summary>The trap's "Plane" holds Traps and is what the rays hit; a fire trap's other children are its flames.</summary>
    static void Trap(GameObject room, TrapType type)
    {
        GameObject trap = Box(Child(room, type + "Trap", 2.5f, 0, 2.5f), 2, 1, 2);
        if (type != TrapType.Fire) trap.AddComponent<Animator>();
        GameObject plane = Box(Child(trap, "Plane", 0, 1), 2, 2, 2);
        plane.layer = GhostTrap;
        Add<Traps>(plane, ("type", type));
        // Two hidden flames sit at x -0.5 and 0.5. Each is a 3x2x3 trigger box tagged Trap.
        if (type == TrapType.Fire)
            for (int i = 0; i < 2; i++)
                Box(Hidden(Child(trap, "Flame", i - 0.5f, 1)), 3, 2, 3, true).tag = "Trap";
    }

    static GameObject Human(int i, GameObject ghost, GameObject death)
    {
        // Box adds a new Collider on each call. The inner call makes a solid 1x2x1 body, and the
        // outer one a 1.5x2x1.5 trigger around it.
        GameObject human = Engine.Prefab(Box(Box(new GameObject("Human" + (i + 1)) { tag = "Player" }, 1, 2, 1), 1.5f, 2, 1.5f, true));
        human.AddComponent<Rigidbody>();
        human.AddComponent<Renderer>();
        Animator animator = human.AddComponent<Animator>();
        // Each camera fills a quarter of the screen: index 0 at (0, 0.5), 1 at (0.5, 0.5), 2 at
        // (0, 0) and 3 at (0.5, 0).
        Add<Camera>(Child(human, "Camera", 0, 1.6f), ("rect", new Rect(i % 2 * 0.5f, i < 2 ? 0.5f : 0, 0.5f, 0.5f)));
        GameObject pelvis = Box(Child(human, "Base Human001Pelvis", 0, 1), 0.5f, 0.4f, 0.3f);
        Box(Child(pelvis, "Base Human001Spine", 0, 0.4f), 0.5f, 0.6f, 0.3f);
        // The chained assignment gives both the pelvis and its spine child the Ragdoll layer.
        pelvis.layer = pelvis.transform.FindChild("Base Human001Spine").gameObject.layer = Ragdoll;
        GameObject map = Child(human, "Map");
        Transform[] fog = new Transform[4];
        for (int k = 0; k < 4; k++) fog[k] = Child(map, "Fog" + (k + 1)).transform;
        Add<TestMultiplayer>(human, ("playerAnimator", animator), ("GhostPrefab", ghost), ("deathAnimation", death),
            ("EnterObjectMessage", Hidden(Child(human, "EnterMessage"))), ("UseObjectMessage", Hidden(Child(human, "UseMessage"))),
            ("chargeMessage", Hidden(Child(human, "ChargeMessage"))), ("playerMap", Add<Map>(map, ("fogPlanes", fog))),
            ("flashLight", Child(human, "Flashlight", 0.3f, 1.4f).AddComponent<Light>()),
            ("batterySlider", Child(human, "Battery").AddComponent<Slider>()));
        return human;
    }
}
