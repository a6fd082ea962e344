/*
 * Drives the loaded SampleScene frame by frame through the SceneTest helpers (Run, Find, Spawn,
 * Playing) and checks what each step leaves behind: the game state, object positions, which UI
 * objects are shown, the audio clip playing, PlayerPrefs and the local score server's answers.
 * Each test starts from the fresh scene that the SceneTest constructor builds, with the random
 * generator seeded at 1. Frame counts and spawn positions therefore repeat from run to run, which
 * lets the tests compare exact lanes and timings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of ../shared/GAME.md, J1 to J16.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void J01_TitleScreen()
    {
        Run(5);
        Assert.Equal(GameManager.GameState.Paused, Game.GetCurrentGameState());
        // The printed form is compared, so each value only has to match to the two decimals shown
        // rather than as an exact float.
        Assert.Equal("(-9.00, 5.00, 0.00)", Player.transform.position.ToString());
        Assert.Equal("(10.00, 10.00, 5.00)", Player.transform.localScale.ToString());
        Assert.NotNull(Find("Menu"));
        Assert.Null(Find("InGameUI"));
        Assert.Null(Find("Credits"));
        Assert.Equal("Highscore: 0", ScoreText);
        Assert.NotNull(Find("NameField"));
        Assert.Null(Find("Name"));
    }

    [Fact]
    public void J02_StartARun()
    {
        Game.StartGame();
        // A hundred frames gives the run time to scroll and to bring in objects, which the last
        // two asserts depend on.
        Run(100);
        Assert.Equal(GameManager.GameState.Started, Game.GetCurrentGameState());
        Assert.All(new[] { "Menu", "NameField", "Name", "Credits", "CreditsButton" }, n => Assert.Null(Find(n)));
        Assert.NotNull(Find("InGameUI"));
        Assert.Equal("(-6.00, 0.50, 0.00)", Player.transform.position.ToString());
        Assert.Equal(Vector3.one, Player.transform.localScale);
        // A positive texture offset shows that the first background layer has begun to scroll once
        // the run started.
        Assert.True(Find("BackgroundLayer0").GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex").x > 0);
        // At least one diamond must already be active and left of x 16 after the hundred frames;
        // FindObjectOfType would give null if none were shown.
        Assert.True(Object.FindObjectOfType<Diamond>().transform.position.x < 16);
    }

    [Fact]
    public void J03_JumpAndDash()
    {
        Game.StartGame();
        Run(2);
        var body = Player.GetComponent<Rigidbody2D>();
        // Clears whatever constraints the game set, so the checks below start from rotation frozen
        // only.
        body.constraints = RigidbodyConstraints2D.FreezeRotation;
        // The dash state is both flags together, 4 | 2 = 6.
        var dashing = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
        var animator = Player.GetComponent<Animator>();
        Engine.Press(KeyCode.Space);
        Run(1);
        Assert.True(body.velocity.y > 0);
        Assert.Equal("Jump", Playing("Player"));
        // With one frame between the two presses, the second Space must leave the constraints as
        // they were, so no dash has started.
        Engine.Press(KeyCode.Space);
        Run(1);
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, body.constraints);
        // Mouse0 while airborne must freeze Y on top of rotation and set the animator's Dash flag.
        Engine.Press(KeyCode.Mouse0);
        Run(1);
        Assert.Equal(dashing, body.constraints);
        Assert.True(animator.GetBool("Dash"));
        Assert.Equal("Dash", Playing("Player"));
        // Together with the frame above, 52 frames pass, after which the dash must be over and Y
        // free again.
        Run(51);
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, body.constraints);
        Assert.False(animator.GetBool("Dash"));
        // A hundred frames must be enough to land, and the player rests at y 0.5 to three
        // decimals.
        Run(100);
        Assert.Equal(0.5f, Player.transform.position.y, 3);
        // Here there are two frames between the presses, and this sequence must end in the dashing
        // constraints.
        Engine.Press(KeyCode.Space);
        Run(2);
        Engine.Press(KeyCode.Space);
        Run(1);
        Assert.Equal(dashing, body.constraints);
    }

    [Fact]
    public void J04_Spawning()
    {
        Game.StartGame();
        Run(1);
        // A hundred lives keep the run going through any obstacle hits in the frames below.
        Game.lives = 100;
        // With every diamond out, the Codein's slot is not used for a diamond.
        for (int i = 0; i < 100; i++, Run(1))
        {
            // Each frame the five diamonds are put back at x 30, y 20, so all of them stay out at
            // once.
            Enumerable.Range(0, 5).ToList().ForEach(d => Spawn(d, 30, 20));
        }
        Assert.Null(Object.FindObjectOfType<Codein>());
        // Children 0 to 4 are the diamonds, as Spawn documents; despawning them lets normal
        // diamond spawning resume.
        Enumerable.Range(0, 5).ToList().ForEach(d => Pool.DespawnMe(Pool.transform.GetChild(d).gameObject));
        var diamondLanes = new SortedSet<double>();
        var obstacleLanes = new SortedSet<double>();
        // Six hundred frames of positions are rounded to two decimals and collected into sets, so
        // each distinct lane appears once.
        for (int i = 0; i < 600; i++)
        {
            Run(1);
            diamondLanes.UnionWith(Object.FindObjectsOfType<Diamond>().Select(d => Math.Round(d.transform.position.y, 2)));
            obstacleLanes.UnionWith(Object.FindObjectsOfType<ObstacleBehaviour>().Select(o => Math.Round(o.transform.position.y, 2)));
        }
        // Diamonds use three lanes, while obstacles use only the low and the high one.
        Assert.Equal(new[] { 0.5, 3.2, 5.8 }, diamondLanes);
        Assert.Equal(new[] { 0.5, 5.8 }, obstacleLanes);
        // Diamonds move left at exactly the pool's ObjectVelocity, which must have risen above 6
        // by this point.
        Assert.Equal(-Pool.ObjectVelocity, Object.FindObjectOfType<Diamond>().GetComponent<Rigidbody2D>().velocity.x);
        Assert.True(Pool.ObjectVelocity > 6);
        Assert.Null(Object.FindObjectOfType<Codein>());
        // With the velocity set to 20, a Codein must appear within the next hundred frames.
        Pool.ObjectVelocity = 20;
        Run(100);
        var codein = Object.FindObjectOfType<Codein>().transform;
        var heights = new List<float>();
        for (int i = 0; i < 60; i++, Run(1))
        {
            // Sixty frames of the Codein's height must stay within 0 to 5 and span more than 1, so
            // it moves up and down.
            heights.Add(codein.position.y);
        }
        Assert.All(heights, y => Assert.InRange(y, 0, 5));
        Assert.True(heights.Max() - heights.Min() > 1);
    }

    [Fact]
    public void J05_CollectADiamond()
    {
        Game.StartGame();
        Run(1);
        // Diamond 0 is placed ahead of the player in its lane at y 0.5, about two units to the
        // right.
        var diamond = Spawn(0, -4, 0.5f);
        Run(20);
        Assert.False(diamond.activeSelf);
        Assert.Equal("1", ScoreText);
        Assert.Equal("Pickup", Playing("PickupSound"));
    }

    [Fact]
    public void J06_HitAnObstacle()
    {
        // A chosen name is needed for the score to be sent to the server when the run ends.
        Scores.SetUsername("Ann");
        Game.StartGame();
        Run(1);
        Scores.IncScore(3);
        var music = Find("SoundManager");
        // Obstacle 6 is placed half a unit ahead of the player at x -6 in the same lane, so it
        // hits within two frames.
        Spawn(6, -5.5f, 0.5f);
        Run(2);
        Assert.Equal(1, Game.lives);
        Assert.Equal(Color.red, Player.GetComponent<SpriteRenderer>().color);
        // After 30 more frames the red shown on the hit must have gone back to white.
        Run(30);
        Assert.Equal(Color.white, Player.GetComponent<SpriteRenderer>().color);
        // A second obstacle after the blink has ended must end the run, since one life was left.
        Spawn(7, -5.5f, 0.5f);
        Run(2);
        Assert.Equal(GameManager.GameState.Ended, Game.GetCurrentGameState());
        Assert.Equal("Death", Playing("GameManager"));
        Assert.Contains("\"user_name\":\"Ann\",\"user_score\":3", Highscores());
        // After 110 frames the game must be back on the title screen with the player reset.
        Run(110);
        Assert.Equal(GameManager.GameState.Paused, Game.GetCurrentGameState());
        Assert.Equal("(-9.00, 5.00, 0.00)", Player.transform.position.ToString());
        // The same SoundManager object must survive the return to the title and still be playing a
        // clip.
        Assert.Same(music, Find("SoundManager"));
        Assert.NotNull(Playing("SoundManager"));
        Assert.Equal("Highscore: 3", ScoreText);
    }

    [Fact]
    public void J07_Codein()
    {
        Game.StartGame();
        Run(1);
        var background = Object.FindObjectOfType<BackgroundManager>();
        // The background speed and the velocity are changed here so the test can see the Codein
        // set them back to 5 and 0.05.
        background.SetBackgroundSpeed(1);
        Pool.ObjectVelocity = 15;
        // The Codein is placed at the player's x; the loop waits up to 200 frames for it to be
        // picked up.
        var codein = Spawn(5, -6, 0);
        for (int i = 0; i < 200 && codein.activeSelf; i++)
        {
            Run(1);
        }
        Assert.False(codein.activeSelf);
        Assert.Equal(5, Pool.ObjectVelocity);
        Assert.Equal(0.05f, Find("BackgroundLayer0").GetComponent<OffsetScroller>().scrollSpeed);
        Assert.True(background.Overlay.activeSelf);
        Assert.Equal("CodeinPickup", Playing("CodeinSound"));
        var sources = Find("SoundManager").GetComponents<AudioSource>();
        // The second AudioSource plays the slow theme while the first one is stopped.
        Assert.Equal("SlowOST", sources[1].playingClip?.name);
        Assert.False(sources[0].isPlaying);
        // The slow effect must run out within 401 frames even while the game is paused, after
        // which the normal music is back.
        Game.PauseGame();
        Run(401);
        Assert.False(background.Overlay.activeSelf);
        Assert.False(sources[1].isPlaying);
        Assert.True(sources[0].isPlaying);
    }

    [Fact]
    public void J08_Pause()
    {
        Game.StartGame();
        Run(100);
        var diamond = Object.FindObjectOfType<Diamond>().transform;
        Game.PauseGame();
        Run(2);
        // The position is read two frames after pausing, and it must not change over the next ten
        // frames.
        float x = diamond.position.x;
        Run(10);
        Assert.Equal(GameManager.GameState.Paused, Game.GetCurrentGameState());
        Assert.NotNull(Find("Menu"));
        Assert.Equal(x, diamond.position.x);
        // While paused, the second background layer's offset must be 0 and not just stopped where
        // it was.
        Assert.Equal(0, Find("BackgroundLayer1").GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex").x);
        Game.PauseGame();
        Run(2);
        Assert.Equal(GameManager.GameState.Started, Game.GetCurrentGameState());
        Assert.True(diamond.position.x < x);
        // From Ended, PauseGame must switch to Paused at once, without any frame being run.
        Game.SetCurrentGameState(GameManager.GameState.Ended);
        Game.PauseGame();
        Assert.Equal(GameManager.GameState.Paused, Game.GetCurrentGameState());
    }

    [Fact]
    public void J09_Credits()
    {
        // Each call to Credits toggles between the credits and the menu with the name field.
        Game.Credits();
        Run(1);
        Assert.NotNull(Find("Credits"));
        Assert.NotNull(Find("CreditsButton"));
        Assert.Null(Find("Menu"));
        Assert.Null(Find("NameField"));
        Game.Credits();
        Run(1);
        Assert.Null(Find("Credits"));
        Assert.NotNull(Find("Menu"));
        Assert.NotNull(Find("NameField"));
    }

    [Fact]
    public void J10_ChooseAName()
    {
        Scores.SetUsername("Ann");
        Run(1);
        Assert.Null(Find("NameField"));
        Assert.Equal("Ann", Find("Name").GetComponent<Text>().text);
        // A name that is accepted is kept under the PlayerPrefs key userName and sent to the score
        // server.
        Assert.Equal("Ann", PlayerPrefs.GetString("userName"));
        Assert.Contains("\"user_name\":\"Ann\"", Highscores());
    }

    [Fact]
    public void J11_Highscores()
    {
        Scores.SetUsername("Bob");
        // Stores a score of 7 for Bob directly on the server, with the password field set to Bob.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["password"] = "Bob", ["score"] = "7" });
        new HttpClient().PostAsync(Address + "setScore/Bob", form).Result.EnsureSuccessStatusCode();
        // Pressing E must fetch the scores, show Bob's best, and write the answer to
        // Highscores.json under persistentDataPath.
        Engine.Press(KeyCode.E);
        Run(2);
        Assert.Equal("Highscore: 7", ScoreText);
        Assert.Contains("\"user_name\":\"Bob\",\"user_score\":7", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Highscores.json")));
    }

    [Fact]
    public void J12_ReturningPlayer()
    {
        Scores.SetUsername("Ann");
        // Quit, Reset and a new Start stand for closing and reopening the game; the name must come
        // back from what was kept.
        Engine.Quit();
        Engine.Reset();
        SampleScene.Start(Address);
        Assert.Null(Find("NameField"));
        Assert.Equal("Ann", Find("Name").GetComponent<Text>().text);
        // Q must forget the name, so after the next restart the name field is shown again.
        Engine.Press(KeyCode.Q);
        Engine.Quit();
        Engine.Reset();
        SampleScene.Start(Address);
        Assert.NotNull(Find("NameField"));
    }

    [Fact]
    public void J13_Music()
    {
        Assert.Equal("Intro", Playing("SoundManager"));
        // The intro must give way to NormalOST within 201 frames, and NormalOST must still be
        // playing 1501 frames later.
        Run(201);
        Assert.Equal("NormalOST", Playing("SoundManager"));
        Run(1501);
        Assert.Equal("NormalOST", Playing("SoundManager"));
    }

    [Fact]
    public void J14_Background()
    {
        var background = Object.FindObjectOfType<BackgroundManager>();
        var layer = Find("BackgroundLayer0").GetComponent<Renderer>().sharedMaterial;
        Run(10);
        // Before the run starts, the first layer's offset stays at 0.
        Assert.Equal(0, layer.GetTextureOffset("_MainTex").x);
        Game.StartGame();
        Run(10);
        Assert.True(layer.GetTextureOffset("_MainTex").x > 0);
        // A speed of 0 must bring the offset back to 0 within one frame.
        background.SetBackgroundSpeed(0);
        Run(1);
        Assert.Equal(0, layer.GetTextureOffset("_MainTex").x);
        // The reset must restore 0.05 for layer 0 and 0.1 for layer 1.
        background.ResetBackgroundSpeed();
        Run(1);
        Assert.Equal(0.05f, Find("BackgroundLayer0").GetComponent<OffsetScroller>().scrollSpeed);
        Assert.Equal(0.1f, Find("BackgroundLayer1").GetComponent<OffsetScroller>().scrollSpeed);
        Assert.True(layer.GetTextureOffset("_MainTex").x > 0);
    }

    [Fact]
    public void J15_FloorRecycling()
    {
        var eye = Camera.main.transform;
        // The camera is moved in two steps, to x 30 and then to x 60, with a frame run after each
        // step.
        eye.position = new Vector3(30, 4, -10);
        Run(1);
        eye.position = new Vector3(60, 4, -10);
        Run(1);
        // After the steps, Floor1 must sit at x 90 and Floor2 at x 30.
        Assert.Equal(90, Find("Floor1").transform.position.x);
        Assert.Equal(30, Find("Floor2").transform.position.x);
    }

    [Fact]
    public void J16_MusicLink()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The OpenURL stub writes "OpenURL " and the link to the console, so the console is
        // captured to read the link and then put back.
        Console.SetOut(output);
        Scores.Spotify();
        Console.SetOut(console);
        Assert.StartsWith("OpenURL https://open.spotify.com/", output.ToString());
    }
}
