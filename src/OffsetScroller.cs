/*
 * Scrolls the shared material's main texture horizontally from absolute time, slowly ramping up to
 * 1% faster, and puts the saved offset back when disabled.
 */
using UnityEngine;

public class OffsetScroller : MonoBehaviour {

    public float scrollSpeed;
    private float newScrollSpeed;
    private Vector2 savedOffset;
    private int Count;
    private float SpeedUp = 1.0f;
    // Use this for initialization
    void Awake()
    {
        newScrollSpeed = scrollSpeed;
        // Writes go to the shared material, so every renderer using it scrolls together.
        savedOffset = GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex");
    }

    // Update is called once per frame
    void Update ()
    {
        // Rises 0.001 per frame until it reaches about 1.01, roughly ten frames, then stays fixed.
        if(SpeedUp < 1.01)
        {
            SpeedUp += 0.001f;
        }
        // Offset comes from total time, not accumulated steps, so a speed change jumps the
        // texture: speed 0.1 at 12 s with SpeedUp 1.01 gives 1.212, wrapped to 0.212.
        float x = Mathf.Repeat(newScrollSpeed * Time.time * SpeedUp, 1);
        Vector2 offset  = new Vector2(x, savedOffset.y);
        GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
    }

    void OnDisable() {
        GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
    }

    public void IncScrollSpeed(float s)
    {
        newScrollSpeed += s;
        ++Count;
    }

    /// <summary>
    /// Sets both fields, so the change takes effect on the next Update.
    /// </summary>
    public void SetScrollSpeed(float s)
    {
        scrollSpeed  = s;
        newScrollSpeed = s;
    }
}
