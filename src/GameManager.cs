/*
 * Runs the Started/Paused/Ended game state, the Canvas menus, player lives and the scene reload.
 * The scene opens Paused with the player enlarged at a menu position; StartGame restores the
 * player and hides the menu. FixedUpdate applies the current state every physics step to the
 * object pool and background, and on Ended saves the highscore and reloads the scene. Obstacles
 * call SetAlive on each hit. Canvas children are found by index and tag: child 0 is the pause menu
 * and the last child is shown only once play starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Started,
        Paused,
        Ended
    }
    
    private ObjectPool oObjektPool;
    private Diamond dDiamond;
    private LevelBehaviour lLevel;
    private Floor[] fFloors;
    private GameObject pPlayer;
    /// <summary>
    /// Holds the player's scene scale and position from Start until StartGame puts them back.
    /// </summary>
    private Vector3 playerScale;
    private Vector3 playerPosition;
    private GameState CurrentState;

    /// <summary>
    /// Reset to 2 in Start whatever the Inspector says; each SetAlive call takes one.
    /// </summary>
    public int lives;
    /// <summary>
    /// True from a hit until BlinkRed ends 0.5 s later; ObstacleBehaviour checks it, so further
    /// hits in that window cost no life.
    /// </summary>
    public bool DecLivesTriggered;
    /// <summary>
    /// Set while the credits are shown; it stops FixedUpdate from bringing back the pause menu over
    /// them.
    /// </summary>
    private bool show;
    private bool resetStarted;
    private static GameObject OST;
    private bool alive = true;

    // Use this for initialization
    void Start()
    {
        lives = 2;
        oObjektPool = FindObjectOfType<ObjectPool>();
        dDiamond = FindObjectOfType<Diamond>();
        lLevel = FindObjectOfType<LevelBehaviour>();
        fFloors = FindObjectsOfType<Floor>();
        pPlayer = FindObjectOfType<UnityStandardAssets._2D.PlatformerCharacter2D>().gameObject;
        playerScale = pPlayer.transform.localScale;
        playerPosition = pPlayer.transform.position;
        // Menu display pose; StartGame restores the values saved just above.
        pPlayer.transform.position   = new Vector3(-9f, 5, 0); 
        pPlayer.transform.localScale = new Vector3(10, 10, 5);
        // Starting Paused keeps ObjectPool from spawning and holds the player still until
        // StartGame.
        CurrentState = GameState.Paused;
        OST = FindObjectOfType<SoundManager>().gameObject;
        var UI = FindObjectOfType<Canvas>();
        // Hides the last Canvas child until StartGame.
        UI.transform.GetChild(UI.transform.childCount - 1).gameObject.SetActive(false);
        FindObjectOfType<ScoreManager>().SetupScoreManager();

        for (int i = 0; i < FindObjectOfType<Canvas>().transform.childCount; i++)
        {
            if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "Credits")
            {
                FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void FixedUpdate()
    {
        // On the first physics step after the game has ended, the highscore is written and the
        // reset coroutine started, once until the scene reloads.
        if(CurrentState == GameState.Ended)
        {
            // Guards against starting the coroutine again on later physics steps while the state
            // stays Ended.
            if (!resetStarted)
            {
                resetStarted = true;
                FindObjectOfType<ScoreManager>().WriteHighscore();
                StartCoroutine("ResetScene");
            }
        }

        else if (CurrentState == GameState.Paused)
        {
            // Runs every step while paused: active objects are held at zero speed, but the pool
            // keeps its current speed for when play resumes.
            oObjektPool.PauseObjects(true);
            if (!show)
            {
                FindObjectOfType<Canvas>().transform.GetChild(0).gameObject.SetActive(true);
            }
            FindObjectOfType<BackgroundManager>().PauseBackground(true);
        }

        else
        {
            // Pushes the pool's speed every step while playing, in addition to ObjectPool.Update
            // doing the same.
            oObjektPool.PauseObjects(false);
            FindObjectOfType<Canvas>().transform.GetChild(0).gameObject.SetActive(false);
            FindObjectOfType<BackgroundManager>().PauseBackground(false);
        }
    }

    public ObjectPool GetObjectPool()
    {
        return oObjektPool;
    }

    public Diamond GetDiamond()
    {
        return dDiamond;
    }

    public LevelBehaviour GetLevel()
    {
        return lLevel;
    }

    public Floor[] GetFloor()
    {
        return fFloors;
    }

    public GameState GetCurrentGameState()
    {
        return CurrentState;
    }

    public void SetCurrentGameState(GameState state)
    {
        CurrentState = state;
    }

    public void StartGame()
    {
        CurrentState = GameState.Started;

        // Hides every child except the last two: with 5 children, indices 0 to 2 are hidden, 3 is
        // left as it is and 4 is shown.
        for(int i = 0; i < FindObjectOfType<Canvas>().transform.childCount - 2; ++i)
        {
            FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(false);
        }

        FindObjectOfType<Canvas>().transform.GetChild(FindObjectOfType<Canvas>().transform.childCount - 1).gameObject.SetActive(true);
        pPlayer.transform.position = playerPosition;
        pPlayer.transform.localScale = playerScale;
    }

    /// <summary>
    /// Toggles the credits. Showing them hides every other child except the CreditButton-tagged
    /// one, so the button stays to close them again.
    /// </summary>
    public void Credits()
    {
        if (!show)
        {
            for (int i = 0; i < FindObjectOfType<Canvas>().transform.childCount; ++i)
            {
                if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "CreditButton")
                {
                    continue;
                }

                if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "Credits")
                {
                    FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            show = true;
        }
        else
        {
            // Skips the last child, so the in-game panel stays hidden. Input-tagged children come
            // back only while PlayerPrefs StartedBefore is 0, which GetInt also returns when the
            // key is missing.
            for (int i = 0; i < FindObjectOfType<Canvas>().transform.childCount - 1; ++i)
            {
                if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "CreditButton")
                {
                    continue;
                }
                if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "Input")
                {
                    if(PlayerPrefs.GetInt("StartedBefore") != 0)
                    {
                        continue;
                    }
                }

                if (FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.tag == "Credits")
                {
                    FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    FindObjectOfType<Canvas>().transform.GetChild(i).gameObject.SetActive(true);
                }
            }
            show = false;
        }
    }

    /// <summary>
    /// Any state other than Paused becomes Paused; Paused becomes Started.
    /// </summary>
    public void PauseGame()
    {
        if (CurrentState != GameState.Paused)
        {
            CurrentState = GameState.Paused;
        }
        else
        {
            CurrentState = GameState.Started;
        }
    }

    /// <summary>
    /// Each call costs a life and starts the red blink. The argument is read only once lives reach
    /// 0: with the starting 2 lives the first hit leaves 1 and returns, and the second, passing
    /// false, ends the game.
    /// </summary>
    public void SetAlive(bool kill)
    {
        lives -= 1;
        DecLivesTriggered = true;
        StartCoroutine("BlinkRed");

        if(lives > 0)
        {
            return;
        }

        alive = kill;

        if (!alive)
        {
            GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            // Ended makes FixedUpdate write the highscore and start ResetScene on its next step.
            CurrentState = GameState.Ended;
        }
    }

    /// <summary>
    /// Waits in real time, so the 2 second delay ignores the time scale; the scene is then reloaded
    /// by name and must be in the build.
    /// </summary>
    IEnumerator ResetScene()
    {
        pPlayer.GetComponent<SpriteRenderer>().color = Color.red;
        FindObjectOfType<SoundManager>().PlaySlow(false);
        yield return new WaitForSecondsRealtime(2);
        DecLivesTriggered = false;
        SceneManager.LoadScene("SampleScene");
        yield return null;
    }

    /// <summary>
    /// Keeps the player's colour, shows red for 0.5 s of scaled time, then restores the colour and
    /// ends the window in which hits are ignored.
    /// </summary>
    IEnumerator BlinkRed()
    {
        Color c = pPlayer.GetComponent<SpriteRenderer>().color;
        pPlayer.GetComponent<SpriteRenderer>().color = Color.red;
        yield return new WaitForSeconds(0.5f);
        pPlayer.GetComponent<SpriteRenderer>().color = c;
        DecLivesTriggered = false;
        yield return null;
    }
}
