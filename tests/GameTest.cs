// Starts the example's scene afresh for each test, as a new process would.
using System;
using UnityEngine;
using Xunit;
using static ExampleScene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the test classes: it loads the scene with chosen saved prefs and drives frames until a
/// condition holds.
/// </summary>
public abstract class GameTest
{
    protected static GameManager Manager => GameManager.root;
    protected static Transform Player => GameManager.root.player;
    protected static Enemy FirstEnemy => Find("Enemy1").GetComponent<Enemy>();

    /// <summary>
    /// The static fields of the game classes outlive a test, so they are reset here before the
    /// prefs are rewritten and the scene starts.
    /// </summary>
    protected static void Load(int currentLevel = 0, int userLevel = 0, int howToPlay = 0)
    {
        GameManager.currentLevel = GameManager.currentPlayingLevel = GameManager.leveltodisable = 0;
        GameManager.enemyToKill = 1;
        GameManager.LevelFinish = GameManager.cameraTweening = GameManager.levelSelecting = GameManager.tab = false;
        GameManager.blockGame = true;
        AudioManager.instance = null;
        PlayerController.dead = false;
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.SetInt("userLevel", userLevel);
        PlayerPrefs.SetInt("HowToPlay", howToPlay);
        Start();
    }

    /// <summary>Starts the saved level and plays until the countdown's end lets the game run.</summary>
    protected static void Play(int currentLevel = 0)
    {
        // HowToPlay 1 skips the how-to-play panel, so "start" goes straight into the level.
        Load(currentLevel, howToPlay: 1);
        Click("start");
        WaitUntil(() => !GameManager.blockGame);
    }

    protected static void WinFirstLevel()
    {
        Play();
        // Puts the only enemy of level 0 where it counts as knocked off. The 0.05 s wait lets the
        // following frames register the win.
        Move(Find("Enemy1"), new Vector3(-3f, -2f, 4f));
        Wait(0.05f);
    }

    protected static void WaitUntil(Func<bool> condition)
    {
        // Gives up after 600 frames of 1/60 s, that is 10 s, so a condition that never holds fails
        // instead of hanging.
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 600, "waited 10 s in vain");
            Wait(1f / 60f);
        }
    }

    /// <summary>The enemy's next ball, once fired.</summary>
    protected static GameObject NextShot(Enemy enemy)
    {
        Transform ball = null;
        // The first EnemyBullet child found is kept, and the shot counts as fired once that ball
        // has no parent.
        WaitUntil(() => (ball ??= enemy.transform.Find("EnemyBullet")) != null && ball.parent == null);
        return ball.gameObject;
    }

    /// <summary>
    /// Positions within 0.01 units pass, as eased moves and float steps rarely land exactly.
    /// </summary>
    protected static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
}
