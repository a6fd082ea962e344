/*
 * Obstacle moved left at the speed ObjectPool pushes. Hitting the player costs a life unless a hit
 * was taken within the last 0.5 s, stops the audio on the SoundManager's second child and returns
 * it to the pool; overlapping another obstacle or reaching the dead zone also returns it.
 */
using UnityEngine;

public class ObstacleBehaviour : MonoBehaviour {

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
        if(_other.transform.tag == "Obstacle")
        {
            Pool.DespawnMe(gameObject);
        }
        if(_other.transform.tag == "Player")
        {
            // DecLivesTriggered is still set during the blink after a hit, so a second overlap
            // then costs no life.
            if(!FindObjectOfType<GameManager>().DecLivesTriggered)
            {
                FindObjectOfType<GameManager>().SetAlive(false);
            }
            FindObjectOfType<SoundManager>().transform.GetChild(1).GetComponent<AudioSource>().Stop();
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
}
