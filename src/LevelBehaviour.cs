using UnityEngine;

/// <summary>
/// Moves floor segments forward one step behind, so a segment isn't moved while it is still being
/// tracked.
/// </summary>
public class LevelBehaviour : MonoBehaviour {

    private Transform FloorAboutToMove;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void TeleportFloor(Transform _Floor)
    {
        // The segment that left before this one moves 90 units ahead; the one that just left waits
        // for the next call.
        if(FloorAboutToMove != null)
        {
            FloorAboutToMove.localPosition += new Vector3(90.0f, 0, 0);
        }

        FloorAboutToMove = _Floor;
    }
}
