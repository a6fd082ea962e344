/*
 * Owns the scrolling background layers and the overlay sprite. Awake caches each child layer with
 * its initial scroll speed, then finds and hides the overlay. Callers can set every layer's speed,
 * restore the cached speeds, or pause the layers by disabling their scrollers.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {

    private GameObject[] Childs;
    private float[] StartSpeeds;
    private float[] CurrentSpeeds;

    public GameObject Overlay;

    // Use this for initialization
    void Awake ()
    {
        // StartSpeeds[i] and Childs[i] come from the same child index, so ResetBackgroundSpeed
        // gives each layer back its own start speed; each child must carry an OffsetScroller.
        StartSpeeds = new float[transform.childCount];
        Childs = new GameObject[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            Childs[i] = transform.GetChild(i).gameObject;
            StartSpeeds[i] = transform.GetChild(i).GetComponent<OffsetScroller>().scrollSpeed;
        }

        // FindObjectsOfType returns only active objects, so the Overlay-tagged sprite must be
        // active when the scene loads; the first match is kept and then hidden.
        var SpritesInScene = FindObjectsOfType<SpriteRenderer>();

        for (int i = 0; i < SpritesInScene.Length; i++)
        {
            if(SpritesInScene[i].CompareTag("Overlay"))
            {
                Overlay = SpritesInScene[i].gameObject;
                break;
            }
        }

        Overlay.SetActive(false);
    }

    public void SetBackgroundSpeed(float speed)
    {
        for (int i = 0; i < Childs.Length; ++i)
        {
            Childs[i].GetComponent<OffsetScroller>().SetScrollSpeed(speed);
        }
    }

    public void ResetBackgroundSpeed()
    {
        for (int i = 0; i < Childs.Length; ++i)
        {
            // Codein calls this on pickup, which undoes any earlier SetBackgroundSpeed.
            Childs[i].GetComponent<OffsetScroller>().SetScrollSpeed(StartSpeeds[i]);
        }
    }

    public void PauseBackground(bool pause)
    {
        // A stopped scroller puts its texture back to the offset it started with.
        for (int i = 0; i < Childs.Length; ++i)
        {
            Childs[i].GetComponent<OffsetScroller>().enabled = !pause;
        }
    }
}
