/*
 * Pickup spawned by ObjectPool into the last slot of its diamond pool. It drifts left at the speed
 * given at spawn while bobbing vertically. Touching the player resets the game speed, shows the
 * overlay with slowed sound for 8 seconds and returns it to the pool; touching the dead zone only
 * returns it.
 */
using UnityEngine;

public class Codein : MonoBehaviour {

    private ObjectPool Pool;
    private GameObject DeadZone;
    private float Velocity;
    private BackgroundManager m_BackgroundManager;

    // Use this for initialization
    void Awake ()
    {
        Pool = FindObjectOfType<ObjectPool>();
        m_BackgroundManager = FindObjectOfType<BackgroundManager>();
    }

    // Update is called once per frame
    void Update ()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(-Velocity, 0);
        // The height is recomputed from time every frame, so any spawn height is overridden: y =
        // (sin(2t) + 1) / 2 * 5 stays in 0..5, for example 2.5 at t = 0.
        transform.position = new Vector3(transform.position.x, (Mathf.Sin(Time.time * 2) + 1) / 2 * 5, transform.position.z);
    }

    void OnTriggerEnter2D(Collider2D _other)
    {
        if(_other.transform.tag == "Player")
        {
            FindObjectOfType<SoundManager>().transform.GetChild(1).GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            FindObjectOfType<SoundManager>().PlaySlow(true);
            // Sets the pool speed back to 5, which undoes the +0.5 per diamond ramp in ObjectPool.
            Pool.SetObjectVelicoty(5);
            m_BackgroundManager.ResetBackgroundSpeed();
            m_BackgroundManager.Overlay.SetActive(true);
            // Cancelling first restarts the 8 second window when another pickup lands before the
            // overlay hides.
            CancelInvoke("DeactivateOverlay");
            Invoke("DeactivateOverlay", 8.0f);
            Pool.DespawnMe(gameObject);
        }
        if(_other.transform.tag == "DeadZone")
        {
            Pool.DespawnMe(gameObject);
        }
    }

    public void SetVelocity(float vel)
    {
        Velocity = vel;
    }

    void DeactivateOverlay()
    {
        m_BackgroundManager.Overlay.SetActive(false);
        FindObjectOfType<SoundManager>().PlaySlow(false);
    }
}
