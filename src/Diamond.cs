/*
 * Collectable moved left at the speed ObjectPool pushes every frame. Hitting the player plays its
 * clip on the SoundManager's first child, adds one point and returns it to the pool; the dead zone
 * just returns it.
 */
using UnityEngine;

public class Diamond : MonoBehaviour {

    private ObjectPool Pool;
    private GameObject DeadZone;
    private float Velocity;
  
    // Use this for initialization
    void Awake ()
    {
        Pool = FindObjectOfType<ObjectPool>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(-Velocity, 0);
    }

    void OnTriggerEnter2D(Collider2D _other)
    {
        if(_other.transform.tag == "Player")
        {
            FindObjectOfType<SoundManager>().transform.GetChild(0).GetComponent<AudioSource>().Stop();
            FindObjectOfType<SoundManager>().transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            FindObjectOfType<ScoreManager>().IncScore(1);
            Pool.DespawnMe(gameObject);
        }
        if(_other.transform.tag == "DeadZone")
        {
            Pool.DespawnMe(gameObject);
        }
        // Here the obstacle is returned rather than this diamond, so a diamond clears any obstacle
        // it overlaps.
        if(_other.transform.tag == "Obstacle")
        {
            Pool.DespawnMe(_other.gameObject);
        }
    }

    public void SetVelocity(float vel)
    {
        Velocity = vel;
    }
}
