// Tests of the rules and error paths that the jobs rest on, related cases grouped.
using System.Linq;
using UnityEngine;
using Xunit;
using static ExampleScene;

public class RuleTests : GameTest
{
    [Fact]
    public void InitLevelWrapsPastTheLastLevel()
    {
        Load(currentLevel: 19);
        GameManager.LevelFinish = true;
        Manager.MoveToNextLevel();
        Wait(1f / 60f);
        // Moving on from level 19, the last of 20, wraps around to level 0.
        Assert.True(GameManager.currentPlayingLevel == 0 && Manager.levels[0].activeSelf);
    }

    [Fact]
    public void LevelProgressEndsAtTheLastLevelNeverLowersUserLevelAndIgnoresADeadPlayer()
    {
        Load(currentLevel: 19, userLevel: 19);
        GameManager.enemyToKill = 0;
        Manager.checkLevelProgress();
        // Finishing the last level shows NoMoreLevels and saves userLevel 20.
        Assert.True(Manager.NoMoreLevels.activeSelf && !Manager.nextLevel.activeSelf && PlayerPrefs.GetInt("userLevel", 0) == 20);
        Load(userLevel: 10);
        GameManager.enemyToKill = 0;
        Manager.checkLevelProgress();
        // Finishing level 0 with userLevel 10 would give 1, so the saved value stays 10.
        Assert.True(Manager.nextLevel.activeSelf && PlayerPrefs.GetInt("userLevel", 0) == 10);
        Load();
        PlayerController.dead = true;
        GameManager.enemyToKill = 0;
        Manager.checkLevelProgress();
        // With the player dead, no enemies left counts for nothing.
        Assert.False(Manager.nextLevel.activeSelf || GameManager.LevelFinish);
    }

    [Fact]
    public void EnemyHoldsFireWhileBlockedOutOfRangeOrWithThePlayerDead()
    {
        static bool BallOut() => Engine.objects.Any(o => o.name == "EnemyBullet" && o.activeSelf);
        Load(howToPlay: 1);
        FirstEnemy.distanceTarget = true;
        Wait(2f);
        // The game is still blocked after Load, since start is not yet clicked.
        Assert.False(BallOut());
        FirstEnemy.range = 2f;
        Click("start");
        WaitUntil(() => !GameManager.blockGame);
        Wait(2f);
        // A range of 2 keeps the player out of reach.
        Assert.False(BallOut());
        FirstEnemy.range = 10f;
        PlayerController.dead = true;
        Wait(2f);
        Assert.False(BallOut());
        PlayerController.dead = false;
        Wait(0.1f);
        // Once the player is alive again, a ball is out within 0.1 s.
        Assert.True(BallOut());
    }

    [Fact]
    public void ShotsKnockOnlyTheirTargetsSwitchesAbsorbPlayerShotsAndPauseHoldsTheLifetime()
    {
        Load();
        GameObject enemy = Find("Enemy1");
        Collider trigger = Find("Switch").GetComponent<Collider>();
        GameObject Spawn(int layer)
        {
            GameObject ball = ObjectPooler.instance.spawnFromPool("EnemyBullet", Vector3.zero, Quaternion.Euler(0f, 0f, 0f));
            ball.layer = layer;
            return ball;
        }
        Spawn(10).SendMessage("OnCollisionEnter", new Collision(Player.gameObject, new Vector3(0f, 0f, 1f)));
        Spawn(12).SendMessage("OnCollisionEnter", new Collision(enemy, new Vector3(0f, 0f, 1f)));
        // A player shot (layer 10) does not knock the player, and an enemy ball (layer 12) does
        // not knock an enemy.
        Assert.True(Player.GetComponent<Rigidbody>().velocity == Vector3.zero && enemy.GetComponent<Rigidbody>().velocity == Vector3.zero);
        Spawn(10).SendMessage("OnCollisionEnter", new Collision(enemy, new Vector3(0f, 0f, -1f)));
        // The normal points along −z, so the enemy is pushed along +z at 2, which is bouncePower
        // for a ball never shot, that is power 0.
        Assert.Equal(new Vector3(0f, 0f, 2f), enemy.GetComponent<Rigidbody>().velocity);
        GameObject playerShot = Spawn(10), enemyBall = Spawn(12);
        playerShot.SendMessage("OnTriggerEnter", trigger);
        enemyBall.SendMessage("OnTriggerEnter", trigger);
        // The switch absorbs only the player's shot.
        Assert.True(!playerShot.activeSelf && enemyBall.activeSelf);
        enemyBall.GetComponent<Bullet>().Shoot(0.5f, new Vector3(0f, 0f, 1f));
        Manager.SetPause(true);
        Wait(5f);
        Manager.SetPause(false);
        Wait(199f / 60f);
        Assert.True(enemyBall.activeSelf);
        Wait(2f / 60f);
        // The 5 s of pause do not count: after resume the ball lasts more than 199/60 s but less
        // than 201/60 s.
        Assert.False(enemyBall.activeSelf);
    }

    [Fact]
    public void PauseCancelsThePendingClearOfTab()
    {
        Play();
        Click("pause");
        Click("resume");
        Wait(0.1f);
        Click("pause");
        Click("resume");
        Wait(0.15f);
        // The first resume's clear would fall 0.25 s after it. The second pause cancels it, and
        // the second resume's own clear is only 0.15 s along.
        Assert.True(GameManager.tab);
    }
}
