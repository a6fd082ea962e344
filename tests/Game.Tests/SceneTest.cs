using System;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The engine stand-in is one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as play/ does: a fresh start with no saved PlayerPrefs, SampleScene
/// loaded and pointed at its own score server on a free loopback port.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly WebApplication server = ScoreServer.Start("http://127.0.0.1:0");

    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Engine.Reset();
        Random.InitState(1);
        SampleScene.Start(Address);
    }

    protected string Address => server.Urls.First() + "/index.php/highscore/";

    protected static GameManager Game => Object.FindObjectOfType<GameManager>();

    protected static ScoreManager Scores => Object.FindObjectOfType<ScoreManager>();

    protected static ObjectPool Pool => Object.FindObjectOfType<ObjectPool>();

    protected static GameObject Player => Find("Player");

    protected static string ScoreText => Find("Score").GetComponent<Text>().text;

    /// <summary>
    /// The shown object of that name, or null.
    /// </summary>
    protected static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == name)?.gameObject;

    protected static string Playing(string name) => Find(name).GetComponent<AudioSource>().playingClip?.name;

    protected static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Puts the pool's child (diamonds 0-4, the Codein 5, obstacles 6-9) at a place and shows it.
    /// </summary>
    protected static GameObject Spawn(int child, float x, float y)
    {
        var spawned = Pool.transform.GetChild(child).gameObject;
        spawned.transform.position = new Vector3(x, y, 0);
        spawned.SetActive(true);
        return spawned;
    }

    protected string Highscores() => new HttpClient().GetStringAsync(Address + "getScores/all/10").Result;

    public void Dispose() => server.DisposeAsync().AsTask().Wait();
}
