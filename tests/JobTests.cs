// One short test for each job of shared/JOBS.md, played as the player, the clips and physics play it.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static ExampleScene;

public class JobTests : GameTest
{
    /// <summary>
    /// Indices of the 20 levels whose objects are active; the tests expect exactly one.
    /// </summary>
    static int[] ActiveLevels => Enumerable.Range(0, 20).Where(i => Manager.levels[i].activeSelf).ToArray();

    [Fact]
    public void J01_StartShowsTheSavedLevel()
    {
        Load(currentLevel: 2);
        Assert.Equal(new[] { 2 }, ActiveLevels);
        // Level index 2 has three enemies to knock off.
        Assert.Equal(3, GameManager.enemyToKill);
        Assert.Equal(Manager.levels[2].transform.Find("spawnPoint").position, Player.position);
        Assert.True(Manager.StartScreen.activeSelf && GameManager.blockGame);
    }

    [Fact]
    public void J02_StartButtonFirstShowsHowToPlay()
    {
        Load();
        Click("start");
        // With the HowToPlay pref at 0, start opens the how-to-play panel rather than the
        // tutorial.
        Assert.True(Manager.howtoplay.activeSelf && !Manager.turorial.activeSelf);
    }

    [Fact]
    public void J03_UnderstandIsRememberedThenTheLevelStarts()
    {
        Load();
        Click("start");
        Click("understand");
        // The pref is saved, so the next start skips the panel.
        Assert.Equal(1, PlayerPrefs.GetInt("HowToPlay", 0));
        Assert.True(Manager.turorial.activeSelf);
        // By 1.1 s the camera has reached the level view. The countdown appears between 1.1 and
        // 1.2 s.
        Wait(1.1f);
        AssertNear(Manager.levelCamOffset, CameraScript.main.transform.position);
        Assert.False(Manager.countDown.activeSelf);
        Wait(0.1f);
        Assert.True(Manager.countDown.activeSelf);
    }

    [Fact]
    public void J04_CountdownEndStartsPlayThenPauseAndResume()
    {
        Play();
        Click("pause");
        Assert.True(Time.timeScale == 0f && GameManager.blockGame && GameManager.tab && !Manager.pause_btn.activeSelf);
        Click("resume");
        Assert.True(!GameManager.blockGame && Manager.pause_btn.activeSelf && GameManager.tab);
        // Resume leaves tab set, and it clears within 0.25 s.
        Wait(0.25f);
        Assert.False(GameManager.tab);
    }

    [Fact]
    public void J05_LevelButtonsShowFinishedReadyAndLocked()
    {
        Load(currentLevel: 1, userLevel: 2);
        Wait(1f / 60f);
        LevelButtonScript[] buttons = Enumerable.Range(1, 20).Select(n => Find("level " + n).GetComponent<LevelButtonScript>()).ToArray();
        // With userLevel 2, levels 1 and 2 are finished, level 3 is ready and the rest are locked.
        Assert.Equal("FFRLL", string.Concat(buttons.Take(5).Select(b => b.cont_Finish.activeSelf ? "F" : b.cont_Ready.activeSelf ? "R" : "L")));
        Assert.Equal("3", buttons[2].cont_Ready.transform.Find("txt").GetComponent<TextMeshProUGUI>().text);
        // The overlay marks the button of currentLevel 1, which is zero-based, so it is the second
        // button.
        Assert.Equal(buttons[1], buttons.Single(b => b.cont_overlay.activeSelf));
    }

    [Fact]
    public void J06_AChosenLevelIsPlayedAndALockedOneStartsNothing()
    {
        Load(userLevel: 5);
        Wait(1f / 60f);
        // With userLevel 5, level 6 is the ready one, so the locked level 7 starts no transition.
        Click("level 7");
        Assert.False(Manager.sceneTransition.activeSelf || GameManager.levelSelecting);
        Click("level 5");
        Wait(1.6f);
        // Button "level 5" plays level index 4.
        Assert.Equal(new[] { 4 }, ActiveLevels);
        Assert.True(GameManager.cameraTweening && Manager.turorial.activeSelf && !Manager.StartScreen.activeSelf);
        Wait(1.3f);
        // The countdown is on by 2.9 s after the click.
        Assert.True(Manager.countDown.activeSelf);
    }

    [Fact]
    public void J07_KnockingTheLastEnemyOffWinsTheLevel()
    {
        WinFirstLevel();
        Assert.Equal(0, GameManager.enemyToKill);
        Assert.True(Manager.nextLevel.activeSelf && Manager.coffeti.activeSelf && !Manager.pause_btn.activeSelf);
        Assert.NotNull(Player.Find("crown"));
        // Winning level 0 raises the saved userLevel from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("userLevel", 0));
    }

    [Fact]
    public void J08_NextReloadsOnTheFollowingLevel()
    {
        WinFirstLevel();
        Click("next");
        Wait(1.6f);
        Assert.Equal(new[] { 1 }, ActiveLevels);
        Assert.True(Manager.turorial.activeSelf);
    }

    [Fact]
    public void J09_RestartFromPauseReloadsTheLevelWhichCanBeWonAgain()
    {
        Play(currentLevel: 1);
        Click("pause");
        Click("restart from pause");
        Wait(1.35f);
        Assert.Equal(new[] { 1 }, ActiveLevels);
        Click("start");
        // Enemies hold fire while the game is blocked, so waiting for the first shot waits out the
        // countdown. Level 1 has two enemies, and both are moved off.
        NextShot(FirstEnemy);
        Move(Find("Enemy1"), new Vector3(-3f, -2f, 4f));
        Move(Find("Enemy2"), new Vector3(0f, -2f, 4f));
        Wait(0.05f);
        Assert.True(Manager.nextLevel.activeSelf);
    }

    [Fact]
    public void J10_RespawnAfterChoosingALevel()
    {
        Load(userLevel: 3);
        Wait(1f / 60f);
        Click("level 2");
        Wait(1.6f);
        // The player is displaced, tilted and deactivated, so respawn has all of it to undo.
        Move(Player.gameObject, new Vector3(4f, -3f, 2f));
        Player.rotation = Quaternion.Euler(80f, 30f, 0f);
        Player.gameObject.SetActive(false);
        Click("respawn");
        Assert.Equal(Manager.levels[1].transform.Find("spawnPoint").position, Player.position);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, Player.GetComponent<Rigidbody>().constraints);
        Assert.True(Player.rotation.eulerAngles == Vector3.zero && Player.gameObject.activeSelf && Manager.pause_btn.activeSelf);
    }

    [Fact]
    public void J11_CameraFollowsAndZoomsUnlessTweening()
    {
        Load(howToPlay: 1);
        Transform camera = CameraScript.main.transform;
        Move(Player.gameObject, new Vector3(2f, 0.5f, 1f));
        Click("zoom out");
        Wait(1f / 60f);
        // Zoomed out, the camera sits over the player's x and z at height 17. Zoomed in, the
        // height is 12.
        Assert.Equal(new Vector3(2f, 17f, 1f), camera.position);
        Click("zoom in");
        Wait(1f / 60f);
        Assert.Equal(12f, camera.position.y);
        Click("start");
        Wait(1.1f);
        Move(Player.gameObject, new Vector3(-2f, 0.5f, 0f));
        Wait(0.1f);
        // Once the level has started, the camera stays at levelCamOffset even though the player
        // moves.
        AssertNear(Manager.levelCamOffset, camera.position);
    }

    [Fact]
    public void J12_EnemyTurnsChargesAndFires()
    {
        Play();
        Enemy enemy = FirstEnemy;
        Transform ball = null;
        // Layer 12 marks the ball as an enemy's, against 10 for a player's shot.
        WaitUntil(() => (ball = enemy.transform.Find("EnemyBullet")) != null && ball.gameObject.layer == 12);
        Vector3 toPlayer = Player.position - enemy.transform.position;
        // The yaw is atan2(dx, dz) in degrees, checked to one decimal place.
        Assert.Equal(Mathf.Atan2(toPlayer.x, toPlayer.z) * 180f / Mathf.PI, enemy.transform.rotation.eulerAngles.y, 1);
        Wait(0.1f);
        // The ball grows while charging, and its scale lies between 0.26 and 0.6 after 0.1 s.
        Assert.InRange(ball.localScale.x, 0.26f, 0.6f);
        WaitUntil(() => ball.parent == null);
        AssertNear(enemy.transform.forward, ball.GetComponent<Rigidbody>().velocity.normalized);
        float fired = Time.time;
        WaitUntil(() => enemy.transform.Find("EnemyBullet") != null);
        // The next ball appears about 1 s after the last one was fired.
        Assert.InRange(Time.time - fired, 0.99f, 1.05f);
    }

    [Fact]
    public void J13_MarkerShowsOnlyForAnEnemyOutOfView()
    {
        Play();
        GameObject icon = Engine.objects.Single(o => o.name == "EnemyIcon");
        Wait(1f);
        Assert.False(icon.activeSelf);
        Move(Find("Enemy1"), new Vector3(20f, 0.5f, 2f));
        Wait(0.05f);
        Assert.True(icon.activeSelf);
        // The expected local position of the marker for an enemy at (20, 0.5, 2).
        AssertNear(new Vector3(486f, 320f, -2f), icon.transform.localPosition);
    }

    [Fact]
    public void J14_FastWallHitStunsAndTheHitClipClearsTookHit()
    {
        Load();
        Enemy enemy = FirstEnemy;
        enemy.rb.velocity = new Vector3(6f, 0f, 0f);
        Touch(enemy.gameObject, Find("Wall"));
        Assert.False(enemy.StunnedEffect.activeSelf);
        enemy.rb.velocity = new Vector3(6.6f, 0f, 0f);
        // A speed of 6 against the wall does not stun, but 6.6 does.
        Touch(enemy.gameObject, Find("Wall"));
        Wait(2.1f);
        Assert.True(enemy.StunnedEffect.activeSelf && enemy.transform.rotation.eulerAngles.y == 0f);
        Wait(0.3f);
        // The stun shows with the yaw at 0 at 2.1 s. It is over, with the enemy turned again, by
        // 2.4 s.
        Assert.False(enemy.StunnedEffect.activeSelf || enemy.transform.rotation.eulerAngles.y == 0f);
        enemy.GetComponent<Animator>().SetBool("tookHit", true);
        Wait(0.6f);
        Assert.False(enemy.GetComponent<Animator>().GetBool("tookHit"));
    }

    [Fact]
    public void J15_EnemyBallKnocksThePlayerAndPushesACrate()
    {
        Play();
        // Shoot's speed 5 + 4 x power gives back the power, and with it bouncePower 2 + 5 x power.
        static float BouncePower(GameObject ball) => 2f + (ball.GetComponent<Rigidbody>().velocity.magnitude - 5f) / 4f * 5f;
        GameObject ball = NextShot(FirstEnemy);
        // For example, a ball at speed 7 gives power 0.5 and so bouncePower 4.5.
        float bouncePower = BouncePower(ball);
        ball.transform.position = Player.position + new Vector3(0f, 0f, 1f);
        Touch(ball, Player.gameObject);
        // The ball sits 1 unit along +z from the player, so the knock is along −z with magnitude
        // bouncePower. The ball is then reset to the origin and deactivated.
        AssertNear(new Vector3(0f, 0f, -bouncePower), Player.GetComponent<Rigidbody>().velocity);
        Assert.True(Player.GetComponent<Animator>().GetBool("tookHit") && !ball.activeSelf && ball.transform.position == Vector3.zero);
        Assert.Contains(Engine.objects, o => o.name == "HitEffect" && o.activeSelf && o.transform.position == Player.position);
        ball = NextShot(FirstEnemy);
        bouncePower = BouncePower(ball);
        GameObject crate = Find("Crate");
        ball.transform.position = crate.transform.position + new Vector3(-1f, 0f, 0f);
        // A shot without a sparkle trail is reset all the same.
        ball.GetComponent<Bullet>().SparlTrail = null;
        Touch(ball, crate);
        // The crate moves along +x at bouncePower × 2 × 0.02, so bouncePower 4.5 gives 0.18.
        AssertNear(new Vector3(bouncePower * 2f * 0.02f, 0f, 0f), crate.GetComponent<Rigidbody>().velocity);
        Assert.False(ball.activeSelf);
    }

    [Fact]
    public void J16_SelfMovingProjectileFliesKnocksBackAndExpires()
    {
        Load();
        var ball = new GameObject("Ball", typeof(BulletScript));
        ball.GetComponent<BulletScript>().Shoot(1f, new Vector3(1f, 0f, 0f));
        Wait(1f);
        // Power 1 flies 9 units in 1 s, the same 5 + 4 × power as Bullet's speed.
        AssertNear(new Vector3(9f, 0f, 0f), ball.transform.position);
        GameObject enemy = Find("Enemy1");
        ball.transform.position = enemy.transform.position + new Vector3(0f, 0f, -1f);
        Touch(ball, enemy);
        // A hit from the −z side knocks the enemy to +z at 7, which is 2 + 5 × 1.
        AssertNear(new Vector3(0f, 0f, 7f), enemy.GetComponent<Rigidbody>().velocity);
        Assert.True(enemy.GetComponent<Animator>().GetBool("tookHit") && !ball.activeSelf);
        ball.SetActive(true);
        ball.GetComponent<BulletScript>().Shoot(0f, new Vector3(1f, 0f, 0f));
        Wait(5.9f);
        Assert.True(ball.activeSelf);
        Wait(0.2f);
        // A ball shot at power 0 expires between 5.9 and 6.1 s.
        Assert.False(ball.activeSelf);
    }

    [Fact]
    public void J17_AnchorPadHoldsThePlayerOnceAndOnlyThePlayer()
    {
        Load();
        GameObject pad = Find("AnchorPad");
        AnchorShoot anchor = pad.GetComponent<AnchorShoot>();
        Rigidbody rb = Player.GetComponent<Rigidbody>();
        Touch(Find("Enemy1"), pad);
        // An enemy touching the pad raises no shield.
        Assert.False(anchor.Shield.activeSelf);
        Touch(Player.gameObject, pad);
        Wait(3f);
        AssertNear(pad.transform.position, Player.position);
        Assert.True(anchor.Shield.activeSelf && anchor.gowingPower.activeSelf && rb.constraints == RigidbodyConstraints.FreezeAll);
        // The progress bar shows 0.75 after 3 s of the hold.
        Assert.Equal(0.75f, anchor.progressTime.fillAmount, 2);
        Wait(9.1f);
        Assert.False(anchor.progressTime.gameObject.activeSelf || anchor.ap.isPlaying);
        Touch(Player.gameObject, pad);
        // A second touch after the hold leaves the player free to move, with only the rotation
        // frozen.
        Assert.Equal(RigidbodyConstraints.FreezeRotation, rb.constraints);
    }

    [Fact]
    public void J18_OneAudioManagerPlaysSoundsWithVariety()
    {
        Load();
        AudioManager audio = AudioManager.instance;
        Wait(1f / 60f);
        // The manager has one AudioSource for each of its two sounds.
        Assert.Equal(2, audio.gameObject.GetComponents<AudioSource>().Length);
        AudioSource seagull = audio.sounds[0].source;
        // The volume and pitch are varied around 0.5 and 1.
        Assert.True(seagull.isPlaying && seagull.volume >= 0.45f && seagull.volume <= 0.55f && seagull.pitch >= 0.9f && seagull.pitch <= 1.1f);
        audio.Play("Nope");
        // An unknown sound name plays nothing.
        Assert.False(audio.sounds[1].source.isPlaying);
        Manager.MoveToNextLevel();
        Wait(2f / 60f);
        Assert.Same(audio, AudioManager.instance);
        // Loading the next level keeps the same manager and adds no second one.
        Assert.Single(Engine.objects, o => o.GetComponent<AudioManager>() != null);
    }

    [Fact]
    public void J19_CrateFallenOffIsGoneHalfASecondLater()
    {
        Load();
        GameObject crate = Find("Crate");
        Move(crate, new Vector3(3f, -2f, 0f));
        Wait(0.45f);
        // After 0.45 s the fallen crate's collider is a trigger and the crate still exists. By
        // 0.55 s it is gone.
        Assert.True(crate.GetComponent<BoxCollider>().isTrigger && Engine.objects.Contains(crate));
        Wait(0.1f);
        Assert.DoesNotContain(crate, Engine.objects);
    }

    [Fact]
    public void J20_ShaderTimeFollowsTime()
    {
        Load();
        Wait(0.5f);
        // The global "unityTime" tracks Time.time exactly.
        Assert.Equal(Time.time, Shader.GetGlobalFloat("unityTime"));
    }

    [Fact]
    public void J21_PoolHandsOutItsCopiesInTurn()
    {
        Load();
        Assert.Equal(5, Engine.objects.Count(o => o.name == "HitEffect" && !o.activeSelf));
        GameObject[] spawned = Enumerable.Range(0, 6).Select(i => ObjectPooler.instance.spawnFromPool("HitEffect", new Vector3(i, 0f, 0f), Quaternion.Euler(0f, 90f, 0f), Player)).ToArray();
        // The pool holds 5 HitEffects, so the sixth spawn hands out the first copy again, moved,
        // parented and turned anew.
        Assert.Equal(5, spawned.Distinct().Count());
        Assert.Same(spawned[0], spawned[5]);
        Assert.True(spawned[5].activeSelf && spawned[5].transform.parent == Player && spawned[5].transform.position.x == 5f && spawned[5].transform.rotation.eulerAngles.y == 90f);
        // An unknown tag gives null.
        Assert.Null(ObjectPooler.instance.spawnFromPool("Nope", Vector3.zero, Quaternion.Euler(0f, 0f, 0f)));
    }
}
