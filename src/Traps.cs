/// <summary>
/// Keeps one trap's possession state and fires it. PossessTrap stores the occupying ghost's
/// transform; LeaveTrap and ActivateTrap clear occupied, and GetOccupiedPlayer returns that
/// transform so a human's flashlight can eject the ghost. Non-fire traps restart the parent
/// Animator's "Start" state, and sounds go through GameAudio. A fire trap turns on its parent's
/// children except "Plane", and Update turns them off again after 3 seconds.
/// </summary>
public enum TrapType
{
    Spike,
    Crusher,
    Fire,
    Axe,
    Chandelier
}


public class Traps : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private TrapType type;
    public bool occupied = false;
    /// <summary>
    /// LeaveTrap does not clear this, so GetOccupiedPlayer keeps returning the last occupant.
    /// </summary>
    private UnityEngine.Transform occupiedPlayer;
    public bool fireActive = false;
    private float fireTimer;
    private const float fireActiveTime = 3.0f;

    public TrapType Type
    {
        get { return this.type; }
    }

    private void Start()
    {
        fireTimer = fireActiveTime;
    }

    private void Update()
    {
        if (fireActive)
        {
            // Counts down 3 s from activation, then hides every sibling except one named "Plane"
            // and resets the timer for the next use.
            if (fireTimer <= 0.0f)
            {
                foreach (UnityEngine.Transform child in transform.parent.transform)
                {
                    if(child.name != "Plane")
                        child.gameObject.SetActive(false);
                }
                fireActive = false;

                transform.parent.collider.enabled = true;

                fireTimer = fireActiveTime;
            }else{
                fireTimer -= UnityEngine.Time.deltaTime;
            }
        }
    }

    public void PossessTrap(UnityEngine.Transform player)
    {
        occupied = true;
        occupiedPlayer = player;
    }

    public void LeaveTrap()
    {
        occupied = false;
    }
    
    public void ActivateTrap()
    {

        if (type != TrapType.Fire)
        {
            transform.parent.GetComponent<UnityEngine.Animator>().enabled = true;
            // Playing from normalized time 0 on layer -1 restarts the animation even if it is
            // mid-play.
            transform.parent.GetComponent<UnityEngine.Animator>().Play("Start", -1, 0.0f);
        }
        occupied = false;

        if (type == TrapType.Axe)
        {
            FindObjectOfType<GameAudio>().OnBladeSwing();
        }
        else if (type == TrapType.Crusher)
        {
            StartCoroutine(PlayCrushSound());
        }
        else if (type == TrapType.Chandelier)
        {
            FindObjectOfType<GameAudio>().OnChandelierFell();
        }
        else if (type == TrapType.Fire)
        {
            // A press while the fire is already burning does not extend the 3 s timer.
            if (!fireActive)
            {
                foreach (UnityEngine.Transform child in transform.parent.transform)
                {
                    if (child.name != "Plane")
                        child.gameObject.SetActive(true);
                }

                transform.parent.collider.enabled = true;
                fireActive = true;
            }
        }
    }

    private System.Collections.IEnumerator PlayCrushSound()
    {
        // The crush sound starts 1.5 s after activation.
        yield return new UnityEngine.WaitForSeconds(1.5f);
        FindObjectOfType<GameAudio>().OnCrusherCrushed();
    }

    public bool GetOccupied()
    {
        return occupied;
    }

    public UnityEngine.Transform GetOccupiedPlayer()
    {
        return occupiedPlayer;
    }
}
