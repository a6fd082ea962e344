/*
 * Keeps one music player across scene loads that plays the intro once and then replays the normal
 * track whenever the main source falls silent. PlaySlow pauses the main source while a second
 * source plays the slow-motion clip, and restores it afterwards.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip Intro;
    public AudioClip NormalOST;
    public AudioClip SlowOST;
    AudioSource aSource;
    [SerializeField]
    AudioSource slowSource;
    /// <summary>
    /// Marks the main source as paused for slow motion, so Update resumes the track instead of
    /// restarting it.
    /// </summary>
    bool pausedOST;
    bool bPlayedIntro;
    private static SoundManager DuplicateCheck = null;
    void Awake()
    {
        // KEEP PLAYING BGM During the scene changes
        DontDestroyOnLoad(this);

        if (DuplicateCheck == null)
        {
            DuplicateCheck = this;
        }
        else
        {
            Destroy(gameObject);
        }

        aSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // Complicated case decisions to start / pause / play music

        if (!aSource.isPlaying && !bPlayedIntro)
        {
            aSource.PlayOneShot(Intro);

            bPlayedIntro = true;
        }
        // The main source is restarted only when it is silent and the slow clip has ended; because
        // PlayOneShot does not loop, this check repeats the track each time it finishes.
        if ((!aSource.isPlaying && bPlayedIntro && !slowSource.isPlaying))
        {
            if (pausedOST)
            {
                aSource.UnPause();
                pausedOST = false;
            }
            else
            {
                aSource.PlayOneShot(NormalOST);
            }
        }

    }
    // Enter / Leave slow motion, enable / disable additional audiosource clean audio cut
    public void PlaySlow(bool trigger)
    {
        // Leaving slow motion always resumes the main source and stops the slow clip, even when no
        // slow clip was playing.
        if (!trigger)
        {
            aSource.UnPause();
            pausedOST = false;
            slowSource.Stop();
        }
        if (trigger)
        {
            // A repeated trigger while the slow clip is playing is ignored, so the clip does not
            // restart.
            if (slowSource.isPlaying)
            {
                return;
            }
            else
            {
                pausedOST = true;
                aSource.Pause();
                slowSource.PlayOneShot(SlowOST);
            }
        }
    }

}
