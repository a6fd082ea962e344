/*
 * Floor segment that reports to its parent LevelBehaviour once it has been in view and leaves it.
 * LevelBehaviour then moves the previously reported segment 90 units right, so each segment is
 * moved only when the next one leaves.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
    private LevelBehaviour Level;
    private Vector3 screenPoint;
    private bool onScreen;
    private bool wasOnScreen;

    // Use this for initialization
    void Awake ()
    {
        if(Level == null)
        {
            Level = GetComponentInParent<LevelBehaviour>();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        screenPoint = Camera.main.WorldToViewportPoint(transform.position);
        // Visible means in front of the camera with the pivot strictly inside the viewport; only
        // the pivot is tested, not the sprite's bounds.
        onScreen    = screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;

        if ((wasOnScreen == false) && (onScreen == true))
        {
            wasOnScreen = true;
        }

        // Requiring an earlier visible frame keeps segments that start off screen from being
        // reported before they appear.
        if ((wasOnScreen == true) && (onScreen == false))
        {
            Level.TeleportFloor(transform);
            wasOnScreen    = false;
            onScreen = false;
        }
    }
}
