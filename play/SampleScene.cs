/*
 * Builds the scene the play program runs, entirely in code, and sets the private fields a scene
 * file would fill by reflection. Start stores the score server address, registers Build so a later
 * scene load rebuilds everything, then loads the scene and runs one frame. Add places each object
 * at a local position under an optional parent; Label, Prefab and Set build on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets._2D;

/// <summary>
/// Builds SampleScene the way the scripts expect it, with the values a scene file would hold;
/// art and sound are placeholders (coloured sprites, clips with a name and a length).
/// </summary>
public static class SampleScene
{
    /// <summary>
    /// Floors are put on this layer, and the player's ground mask is 1 &lt;&lt; 8 = 256, which
    /// selects this layer alone.
    /// </summary>
    public const int GroundLayer = 8;
    public static string ScoreServer = "http://127.0.0.1:5080/index.php/highscore/";

    /// <summary>
    /// Registers the builder under the name that GameManager reloads, loads the scene and runs
    /// its first frame.
    /// </summary>
    public static void Start(string scoreServer)
    {
        // Must come before LoadScene, since Build copies ScoreServer into the ScoreManager.
        ScoreServer = scoreServer;
        Engine.Scenes["SampleScene"] = Build;
        Engine.LoadScene("SampleScene");
        // LoadScene only runs Awake; Start and the first FixedUpdate and Update come with this
        // frame.
        Engine.Frame();
    }

    private static void Build()
    {
        // With size 6 and the 16:9 aspect, the view centred at (0, 4) spans x from -10.67 to 10.67
        // and y from -2 to 10.
        var camera = Add("Main Camera", null, 0, 4, -10).AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.orthographicSize = 6;

        var gameManager = Add("GameManager");
        gameManager.AddComponent<GameManager>();
        gameManager.AddComponent<AudioSource>().clip = new AudioClip("Death", 1.5f);

        var sound = Add("SoundManager");
        var soundManager = sound.AddComponent<SoundManager>();
        soundManager.Intro = new AudioClip("Intro", 4);
        soundManager.NormalOST = new AudioClip("NormalOST", 30);
        soundManager.SlowOST = new AudioClip("SlowOST", 10);
        sound.AddComponent<AudioSource>();
        // GetComponent returns the first AudioSource added; the second reaches the private
        // slowSource field only through Set.
        Set(soundManager, "slowSource", sound.AddComponent<AudioSource>());
        Add("PickupSound", sound).AddComponent<AudioSource>();
        Add("CodeinSound", sound).AddComponent<AudioSource>();

        Add("ScoreManager").AddComponent<ScoreManager>().ScoreServerURL = ScoreServer;

        var canvas = Add("Canvas", null, 0, 4);
        canvas.AddComponent<Canvas>();
        var menu = Add("Menu", canvas);
        Label("Start", menu, "Start", 1);
        Label("Spotify", menu, "Spotify", -1);
        // Program's "name" command looks for an active object called NameField, and "credits" and
        // "pause" likewise match CreditsButton and Pause by name; Pause sits under InGameUI, so it
        // counts as shown only while InGameUI is active.
        Label("NameField", canvas, "Enter your name", 2, "Input").AddComponent<InputField>();
        Label("Name", canvas, "", 2, "NameTag");
        Label("Credits", canvas, "Scripts, art and music: the team", 0, "Credits");
        Label("CreditsButton", canvas, "Credits", -3, "CreditButton");
        Label("Score", canvas, "", 5, "ScoreText");
        Label("Pause", Add("InGameUI", canvas), "Pause", 5);

        var player = Add("Player", null, -6, 0.5f);
        player.tag = "Player";
        var character = player.AddComponent<PlatformerCharacter2D>();
        Set(character, "m_JumpForce", 700f);
        Set(character, "m_WhatIsGround", (LayerMask)(1 << GroundLayer));
        Set(character, "jump", new AudioClip("Jump", 0.3f));
        Set(character, "die", new AudioClip("Die", 1));
        Set(character, "dash", new AudioClip("Dash", 0.3f));
        player.AddComponent<Platformer2DUserControl>();
        player.AddComponent<Rigidbody2D>().gravityScale = 3;
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<AudioSource>();
        // The player stands at y 0.5, so GroundCheck is at world y 0. That is the top edge of the
        // floors, whose 1-high colliders centred at y -0.5 span -1 to 0.
        Add("GroundCheck", player, 0, -0.5f);
        Add("CeilingCheck", player, 0, 0.5f);

        var level = Add("Level");
        level.AddComponent<LevelBehaviour>();
        // Floors centred at x -30, 0 and 30, each 30 wide, join into one strip from -45 to 45.
        for (int i = 0; i < 3; i++)
        {
            var floor = Add("Floor" + i, level, 30 * (i - 1), -0.5f);
            floor.layer = GroundLayer;
            floor.AddComponent<Floor>();
            floor.AddComponent<SpriteRenderer>().color = new Color(0.4f, 0.3f, 0.2f);
            floor.AddComponent<BoxCollider2D>().size = new Vector2(30, 1);
        }

        var background = Add("Background", null, 0, 4, 10);
        background.AddComponent<BackgroundManager>();
        for (int i = 0; i < 2; i++)
        {
            var layer = Add("BackgroundLayer" + i, background);
            layer.AddComponent<Renderer>();
            layer.AddComponent<OffsetScroller>().scrollSpeed = 0.05f * (i + 1);
        }
        var overlay = Add("Overlay", null, 0, 4, 1);
        overlay.tag = "Overlay";
        overlay.AddComponent<SpriteRenderer>().color = new Color(0.5f, 0, 1, 0.3f);

        // At x 16 the pool lies right of the view's edge at 10.67; six diamonds and four obstacles
        // go into its private counts.
        var pool = Add("ObjectPool", null, 16, 0.5f).AddComponent<ObjectPool>();
        Set(pool, "iDiamondsInPool", 6);
        Set(pool, "iObstaclesInPool", 4);
        pool.DiamondPrefab = Prefab<Diamond>("Diamond", new Color(0, 1, 1), new AudioClip("Pickup", 0.3f));
        pool.ObstaclePrefab = Prefab<ObstacleBehaviour>("Obstacle", Color.red, null);
        pool.ObstaclePrefab.tag = "Obstacle";
        pool.CodeinPrefab = Prefab<Codein>("Codein", new Color(1, 0.8f, 0), new AudioClip("CodeinPickup", 0.5f));

        // A trigger 2 wide and 40 high centred at (-16, 4) covers x -17 to -15 and y -16 to 24,
        // left of the view.
        var deadZone = Add("DeadZone", null, -16, 4);
        deadZone.tag = "DeadZone";
        var zone = deadZone.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(2, 40);
    }

    private static GameObject Add(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the root; otherwise x, y and z are relative to the
        // parent's position.
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    private static GameObject Label(string name, GameObject parent, string text, float y, string tag = "Untagged")
    {
        var label = Add(name, parent, 0, y);
        label.tag = tag;
        label.AddComponent<Text>().text = text;
        return label;
    }

    /// <summary>
    /// A prefab is kept out of the scene: inactive, so only its copies run.
    /// </summary>
    private static GameObject Prefab<T>(string name, Color color, AudioClip sound) where T : Component, new()
    {
        var prefab = Add(name);
        // Deactivated before any AddComponent, so the scripts are never awoken here; copies keep
        // the inactive flag too.
        prefab.SetActive(false);
        prefab.AddComponent<T>();
        prefab.AddComponent<Rigidbody2D>().gravityScale = 0;
        prefab.AddComponent<BoxCollider2D>().isTrigger = true;
        prefab.AddComponent<SpriteRenderer>().color = color;
        if (sound != null)
        {
            prefab.AddComponent<AudioSource>().clip = sound;
        }
        return prefab;
    }

    /// <summary>
    /// Sets a serialized field by name, private ones included, as a scene loader does.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // A name with no matching field makes GetField return null and this line throw
        // NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
