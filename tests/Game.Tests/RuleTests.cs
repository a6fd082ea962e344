/*
 * Checks the edge cases behind the jobs: refused names, the grace period after a hit, credits
 * after a name is chosen, the diamond and obstacle overlap, the dead zone, the certificate check
 * and the limits on the spawn timers.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Theory]
    [InlineData("Annabelle Smithy")]
    [InlineData("1234")]
    public void SetUsernameRefusesLongNamesAndNamesWithoutALetter(string name)
    {
        // A 16-character name and a name made only of digits must both be refused: no
        // StartedBefore flag and an empty list on the server.
        Scores.SetUsername(name);
        Run(1);
        Assert.NotNull(Find("NameField"));
        Assert.Equal(0, PlayerPrefs.GetInt("StartedBefore"));
        Assert.Equal("[]", Highscores());
    }

    [Fact]
    public void AHitDuringTheRedBlinkCostsNoSecondLife()
    {
        Game.StartGame();
        Run(1);
        Spawn(6, -5.5f, 0.5f);
        Run(5);
        // The second hit comes five frames after the first, inside the red blink, so the player
        // must keep one life and the run must go on.
        Spawn(7, -5.5f, 0.5f);
        Run(2);
        Assert.Equal(1, Game.lives);
        Assert.Equal(GameManager.GameState.Started, Game.GetCurrentGameState());
    }

    [Fact]
    public void CreditsBringBackTheNameFieldOnlyWhileNoNameIsChosen()
    {
        // Once a name is chosen, opening and then closing the credits must not bring the name
        // field back.
        Scores.SetUsername("Ann");
        Game.Credits();
        Game.Credits();
        Run(1);
        Assert.NotNull(Find("Menu"));
        Assert.Null(Find("NameField"));
    }

    [Fact]
    public void DiamondRemovesAnObstacleAndTheDeadZoneTakesWhatPassesThePlayer()
    {
        Game.StartGame();
        Run(1);
        // The obstacle and diamond 0 share lane 3.2, with the diamond half a unit behind; the
        // obstacle must go while the diamond stays.
        var obstacle = Spawn(6, 5, 3.2f);
        var diamond = Spawn(0, 5.5f, 3.2f);
        // Diamond 1 starts behind the player at x -12 and must be removed without adding to the
        // score.
        var passing = Spawn(1, -12, 5.8f);
        Run(40);
        Assert.False(obstacle.activeSelf);
        Assert.True(diamond.activeSelf);
        Assert.False(passing.activeSelf);
        Assert.Equal("0", ScoreText);
    }

    [Fact]
    public void CertificateCheckRefusesEmptyDataAndAnotherKey()
    {
        // The game's handler class is created through its non-public constructor, and its
        // protected ValidateCertificate method is called through reflection.
        var handler = (CertificateHandler)Activator.CreateInstance(typeof(ScoreManager).Assembly.GetType("AcceptAllCertificatesSignedWithASpecificKeyPublicKey"), true);
        var validate = typeof(CertificateHandler).GetMethod("ValidateCertificate", BindingFlags.Instance | BindingFlags.NonPublic);
        using var key = RSA.Create(2048);
        // A self-signed certificate made from a new RSA key cannot carry the key the handler
        // expects, so it must be refused, just as empty data is.
        var request = new CertificateRequest("CN=scores.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1)).RawData;
        Assert.False((bool)validate.Invoke(handler, new object[] { new byte[0] }));
        Assert.False((bool)validate.Invoke(handler, new object[] { certificate }));
    }

    [Fact]
    public void SpawnTimersStayWithinTheirClamps()
    {
        Game.StartGame();
        Run(1);
        Game.lives = 100;
        foreach (var counter in new[] { "MinDiamondCounter", "MinObstacleCounter" })
        {
            // Every minimum is set to 1 and every maximum to 21, both outside their limits; after
            // 300 frames the minimums must be 0.1 and the maximums 20.
            Field(counter).SetValue(Pool, 1f);
        }
        foreach (var counter in new[] { "MaxDiamondCounter", "MaxObstacleCounter" })
        {
            Field(counter).SetValue(Pool, 21f);
        }
        Run(300);
        Assert.Equal(0.1f, Field("MinDiamondCounter").GetValue(Pool));
        Assert.Equal(0.1f, Field("MinObstacleCounter").GetValue(Pool));
        Assert.Equal(20f, Field("MaxDiamondCounter").GetValue(Pool));
        Assert.Equal(20f, Field("MaxObstacleCounter").GetValue(Pool));
    }

    /// <summary>
    /// ObjectPool keeps these counters as private instance fields, so the test reads and writes
    /// them through reflection.
    /// </summary>
    private static FieldInfo Field(string name) => typeof(ObjectPool).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
}
