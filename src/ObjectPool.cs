/*
 * Pools diamonds, one Codein and obstacles as inactive children, spawns them at fixed heights
 * above this object while the game is Started, and raises difficulty with each diamond. Spawn
 * timers count Update frames, not seconds. Each frame the current speed is pushed to active
 * objects; PauseObjects zeroes it without losing the stored speed, and DespawnMe returns an object
 * for reuse.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour {

    private GameObject[] DiamondPool;
    private GameObject[] ObstaclePool;
    private GameManager Manager;

    /// <summary>
    /// iDiamondsInPool must be at least 1, because its last slot holds the Codein and the diamond
    /// loops skip that slot.
    /// </summary>
    [SerializeField]
    private int     iDiamondsInPool  = 0,
                    iObstaclesInPool = 0;

    /// <summary>
    /// Frame counts: a fresh diamond timer is drawn between the Min and Max counters, e.g. 50 to 90
    /// frames at the start.
    /// </summary>
    private float   DiamondTimer,
                    ObstacleTimer,
                    MaxDiamondCounter   = 90,
                    MinDiamondCounter   = 50,
                    MaxObstacleCounter  = 180,
                    MinObstacleCounter  = 50;

    /// <summary>
    /// Starts at 5 and rises 0.5 per diamond spawn; Codein sets it back to 5.
    /// </summary>
    public float    ObjectVelocity = 5.0f;

    public GameObject DiamondPrefab;
    public GameObject ObstaclePrefab;
    public GameObject CodeinPrefab;

    // Use this for initialization
    void Awake()
    {
        Manager = FindObjectOfType<GameManager>();

        DiamondPool = new GameObject[iDiamondsInPool];

        // Fills slots 0 to n-2; with n = 5 that is 4 diamonds, with the Codein in slot 4.
        for (int i = 0; i < iDiamondsInPool - 1; i++)
        {
            GameObject pObject = Instantiate(DiamondPrefab, transform);
            DiamondPool[i]     = pObject;
            pObject.SetActive(false);
        }

        GameObject pCodein = Instantiate(CodeinPrefab, transform);
        DiamondPool[iDiamondsInPool - 1] = pCodein;
        pCodein.SetActive(false);

        ObstaclePool = new GameObject[iObstaclesInPool];

        for (int i = 0; i < iObstaclesInPool; i++)
        {
            GameObject pObject = Instantiate(ObstaclePrefab, transform);
            ObstaclePool[i] = pObject;
            pObject.SetActive(false);
        }

        DiamondTimer    = Random.Range(MinDiamondCounter, MaxDiamondCounter);
        ObstacleTimer   = Random.Range(MinObstacleCounter, MaxObstacleCounter);
    }

    // Update is called once per frame
    void Update()
    {
        if(FindObjectOfType<GameManager>().GetCurrentGameState() != GameManager.GameState.Started)
        {
            return;
        }

        // Decremented once per frame, so spawn gaps depend on frame rate.
        DiamondTimer--;
        ObstacleTimer--;

        // When no free diamond is found the timer stays at or below 0 and the search repeats next
        // frame.
        if (DiamondTimer <= 0)
        {
            for (int i = 0; i < DiamondPool.Length - 1; ++i)
            {
                if (!DiamondPool[i].activeSelf)
                {
                    DiamondTimer = Random.Range(MinDiamondCounter, MaxDiamondCounter);
                    // Three equal bands over 0 to 1.5: a third spawn at 5.3, a third at 0 and a
                    // third at 2.7 above this object.
                    float rand = Random.Range(0.0f, 1.5f);

                    if (rand >= 1.0f)
                    {
                        DiamondPool[i].transform.position = transform.position + new Vector3(0, 5.3f, 0);
                    }

                    else if (rand >= 0.5f)
                    {
                        DiamondPool[i].transform.position = transform.position + new Vector3(0, 0, 0);
                    }

                    else
                    {
                        DiamondPool[i].transform.position = transform.position + new Vector3(0, 3f - 0.3f, 0);

                    }

                    DiamondPool[i].SetActive(true);
                    // The minimum falls faster than the maximum, so it stays below it: after 25
                    // spawns Min is 0 and the next drop clamps it to 0.1, while Max reaches its
                    // floor of 20 after 70.
                    MinDiamondCounter   -= 2.0f;
                    MaxDiamondCounter   -= 1.0f;
                    ObjectVelocity      += 0.5f;

                    // Needs a speed above 20, which from 5 at +0.5 per spawn takes 31 diamonds
                    // (20.5). The Codein gets half that speed, and its Update overrides the random
                    // height.
                    if(ObjectVelocity > 20 && !DiamondPool[iDiamondsInPool - 1].activeSelf)
                    {
                        DiamondPool[iDiamondsInPool - 1].transform.position = transform.position + new Vector3(0, Random.Range(0f, 10.5f), 0);
                        DiamondPool[iDiamondsInPool - 1].GetComponent<Codein>().SetVelocity(ObjectVelocity / 2);
                        DiamondPool[iDiamondsInPool - 1].SetActive(true);
                    }


                    if (MinDiamondCounter < 0.0f)
                    {
                        MinDiamondCounter = 0.1f;
                    }

                    if (MaxDiamondCounter < 20)
                    {
                        MaxDiamondCounter = 20;
                    }
                    break;
                }
            }
        }

        if (ObstacleTimer <= 0)
        {
            for (int i = 0; i < ObstaclePool.Length; ++i)
            {
                if (!ObstaclePool[i].activeSelf)
                {
                    ObstacleTimer = Random.Range(MinObstacleCounter, MaxObstacleCounter);
                   
                    // Even split between the upper height 5.3 and ground height 0.
                    if(Random.Range(0, 1.0f) >= 0.5f)
                    {
                        ObstaclePool[i].transform.position = transform.position + new Vector3(0, 5.3f, 0);
                    }
                    else
                    {
                        ObstaclePool[i].transform.position = transform.position + new Vector3(0, 0, 0);
                    }

                    ObstaclePool[i].SetActive(true);
                    MinObstacleCounter -= 2.0f;
                    MaxObstacleCounter -= 1;

                    if (MinObstacleCounter < 0.0f)
                    {
                        MinObstacleCounter = 0.1f;
                    }

                    if (MaxObstacleCounter < 20)
                    {
                        MaxObstacleCounter = 20;
                    }
                    break;
                }
            }
        }

        // Runs after spawning, so an object activated this frame gets the current speed right
        // away.
        SetObjectVelocity(ObjectVelocity, ObjectVelocity);
    }

    /// <summary>
    /// Only active objects are updated; diamond slots are updated only when they carry a Diamond
    /// component, and obstacles must carry ObstacleBehaviour.
    /// </summary>
    public void SetObjectVelocity(float velD, float velB)
    {
        for(int i = 0; i < DiamondPool.Length; ++i)
        {
            if(DiamondPool[i].activeInHierarchy)
            {
                if (DiamondPool[i].GetComponent<Diamond>() != null)
                {
                    DiamondPool[i].GetComponent<Diamond>().SetVelocity(velD);
                }
            }
        }

        for (int i = 0; i < ObstaclePool.Length; ++i)
        {
            if (ObstaclePool[i].activeInHierarchy)
            {
                ObstaclePool[i].GetComponent<ObstacleBehaviour>().SetVelocity(velB);
            }
        }
    }

    public void DespawnMe(GameObject _object)
    {
        // Parked at the origin before deactivation; the inactive flag is what marks the slot free
        // for the spawn loops.
        _object.transform.position = Vector3.zero;
        _object.SetActive(false);
    }

    /// <summary>
    /// Sets the stored speed only; the next Update or unpause pushes it to active objects.
    /// </summary>
    public void SetObjectVelicoty(int vel)
    {
        ObjectVelocity = vel;
    }

    public void PauseObjects(bool pause)
    {
        if (pause)
        {
            // Zeroes the speed of active objects but keeps ObjectVelocity, so unpausing restores
            // the same speed.
            SetObjectVelocity(0, 0);
        }
        else
        {
            SetObjectVelocity(ObjectVelocity, ObjectVelocity);
        }

    }
}
