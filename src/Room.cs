/// <summary>
/// Records which of a room's four sides are open and, when spawnDoor is set, places doors on them.
/// Direction index 0–3 means up, down, right, left in GetIsDirOpen, in the dirs arrays and in the
/// inverse table, so all three must keep that order. Start waits one fixed update so Level can
/// initialize, then passes Level.CreateDoor the door's own point, 5 units out on each open side. A
/// door is spawned there, facing outward, only when CreateDoor returns true.
/// </summary>
public class Room : UnityEngine.MonoBehaviour
{
    public bool IsTopOpen { get { return this.top; } }
    public bool IsBotOpen { get { return this.bot; } }
    public bool IsRightOpen { get { return this.right; } }
    public bool IsLeftOpen { get { return this.left; } }

    /// <summary>
    /// An index outside 0–3 throws IndexOutOfRangeException; a new array is built on every call.
    /// </summary>
    public bool GetIsDirOpen(int index)
    {
        return new bool[]
        {
            this.top,       // 0: up
            this.bot,       // 1: down
            this.right,     // 2: right
            this.left       // 3: left
        }[index];
    }

    // NOTE: Only valid for indices 0-3
    public bool GetIsInverseOpen(int index)
    {
        // For example, index 2 (right) maps to 3, so the result tells whether this room is open on
        // its left.
        int[] inverseIndices = new int[]
        {
            1,      // 0 (Index of up) --> 1 (Index of down)
            0,      // 1 (Index of down) --> 0 (Index of up)
            3,      // 2 (Index of right) --> 3 (Index of left)
            2       // 3 (Index of left) --> 2 (Index of right)
        };

        return this.GetIsDirOpen(inverseIndices[index]);
    }

    // Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
    private System.Collections.IEnumerator Start()
    {
        // Make sure the level can finish initializing before processing
        yield return new UnityEngine.WaitForFixedUpdate();

        Level level = UnityEngine.Object.FindObjectOfType<Level>();

        if (spawnDoor)
        {
            Point2D[] dirs = new Point2D[]{
            Point2D.Up, 
            Point2D.Down, 
            Point2D.Right, 
            Point2D.Left
        };

            for (int i = 0; i < 4; ++i)
            {
                Point2D dir = dirs[i];

                // dir's x and y are scaled by 10 onto world x and z.
                UnityEngine.Vector3 forward = new UnityEngine.Vector3(dir.x * 10.0f, 0.0f, dir.y * 10.0f);
                UnityEngine.Vector3 position = this.transform.position + forward * 0.5f;

                if (this.GetIsDirOpen(i) && level.CreateDoor(position))
                {
                    UnityEngine.Object.Instantiate(
                            doorPrefab,
                            position,
                            UnityEngine.Quaternion.LookRotation(forward));
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Point2D[] dirs = new Point2D[]{
            Point2D.Up, 
            Point2D.Down, 
            Point2D.Right, 
            Point2D.Left
        };

        for (int i = 0; i < 4; ++i)
        {
            UnityEngine.Gizmos.color = UnityEngine.Color.white;

            if (this.GetIsDirOpen(i))
            {
                Point2D dir = dirs[i];
            }
        }
    }

    // Door Variables

    [UnityEngine.SerializeField]
    private bool
        top, bot, right, left;

    [UnityEngine.SerializeField]
    private bool spawnDoor;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject doorPrefab;
}
