/*
 * Runs level flow across scene reloads. Levels advance by reloading the same scene, and Awake
 * reads the static flags levelSelecting and LevelFinish to choose which level object to activate
 * and whether to skip the start screen. InitLevel activates that level, takes the enemy count from
 * its EnemyCount children and places the player at its spawn point. Enemies lower enemyToKill and
 * call checkLevelProgress, which raises the saved "userLevel" unlock. Pausing sets Time.timeScale
 * and blockGame, which Enemy checks before shooting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    public GameObject[] levels;
    public Transform player;
    private Vector3 prevPos;
    private Rigidbody rb;
    public int defaultEnemyToKill;
    public GameObject sceneTransition;
    private Animator SceneTransitioAnim;

    public static GameManager root;
    public static int currentLevel = 0;
    public static int currentPlayingLevel = 0;
    public static int enemyToKill = 1;
    public static bool LevelFinish = false;
    public static bool blockGame = true;
    public static bool cameraTweening = false;
    public static bool zoomInGame = false;
    // Menu vars
    public static bool levelSelecting = false;
    public GameObject countDown;
    public GameObject turorial;
    public GameObject nextLevel;
    public GameObject NoMoreLevels;
    public GameObject coffeti;
    private GameObject crown;
    public bool inmenu = true;
    public GameObject StartScreen;
    public Vector3 levelCamOffset;
    public static int leveltodisable;

    public GameObject pause_btn;
    public static bool tab = false;

    public GameObject howtoplay;




    private void Awake() {
        Application.targetFrameRate = 60;
        root = this;
        currentLevel = PlayerPrefs.GetInt("currentLevel",0);
        rb = player.gameObject.GetComponent<Rigidbody>();
        // Level-select path: currentPlayingLevel and leveltodisable were set by LevelButtonScript
        // before the reload, and survive it because they are static.
        if(levelSelecting == true) {
            StartScreen.SetActive(false);
            levels[leveltodisable].SetActive(false);
            InitLevel();
            tweenCameraOut();
            StartCoroutine(showTutorial(1f));
            return;
        } 
        currentPlayingLevel = currentLevel;
        // LevelFinish is still true from checkLevelProgress before the reload, so the next level
        // starts directly.
        if(LevelFinish == true) {
            StartScreen.SetActive(false);
            currentPlayingLevel++;
            InitLevel();
            tweenCameraOut();
            StartCoroutine(showTutorial(1f));
        } else {
            // The start screen stays up, and play waits for startGameCallBack.
            InitLevel();
        }        
  
    }

    private void Start() {
        // These pairs are project-wide and hold for the rest of the session. For example, bullets
        // that Enemy moves to layer 12 ignore layers 10, 11, 12, 13, 15 and 18.
        Physics.IgnoreLayerCollision(9,9,true);
        Physics.IgnoreLayerCollision(9,10,true);
        Physics.IgnoreLayerCollision(9,11,true);
        Physics.IgnoreLayerCollision(9,17,true);
        Physics.IgnoreLayerCollision(10,10,true);
        Physics.IgnoreLayerCollision(10,13,true);
        Physics.IgnoreLayerCollision(11,12,true);
        Physics.IgnoreLayerCollision(12,12,true);
        Physics.IgnoreLayerCollision(12,13,true);
        Physics.IgnoreLayerCollision(12,10,true);
        Physics.IgnoreLayerCollision(15,9,true);
        Physics.IgnoreLayerCollision(15,10,true);
        Physics.IgnoreLayerCollision(15,11,true);
        Physics.IgnoreLayerCollision(15,12,true);
        Physics.IgnoreLayerCollision(15,13,true);
        Physics.IgnoreLayerCollision(15,15,true);
        Physics.IgnoreLayerCollision(17,15,true);
        Physics.IgnoreLayerCollision(17,10,true);
        Physics.IgnoreLayerCollision(9,18,true);
        Physics.IgnoreLayerCollision(18,10,true);
        Physics.IgnoreLayerCollision(18,11,true);
        Physics.IgnoreLayerCollision(18,12,true);
        Physics.IgnoreLayerCollision(18,15,true);
        Physics.IgnoreLayerCollision(15,19,true);
        Physics.IgnoreLayerCollision(16,13,true);
        SceneTransitioAnim = sceneTransition.GetComponent<Animator>();
      
    }

    public void checkLevelProgress() {

        if(PlayerController.dead) {
            return;
        }

        // Index 19 is treated as the last level. userLevel only grows: finishing level 3 with
        // userLevel 3 saves 4, but a saved 7 is kept.
        if(enemyToKill == 0 && currentPlayingLevel == 19) {
            LevelFinish = true;
            NoMoreLevels.SetActive(true);
            coffeti.SetActive(true);
            pause_btn.SetActive(false);
            crown = Instantiate(Resources.Load<GameObject>("crown"),player.transform);
            if(PlayerPrefs.GetInt("userLevel",0) <= currentPlayingLevel+1) {
                PlayerPrefs.SetInt("userLevel",currentPlayingLevel+1);
            }
        }
        else if(enemyToKill == 0)
        {
            LevelFinish = true;
            nextLevel.SetActive(true);
            coffeti.SetActive(true);
            pause_btn.SetActive(false);
            crown = Instantiate(Resources.Load<GameObject>("crown"),player.transform);
            if(PlayerPrefs.GetInt("userLevel",0) <= currentPlayingLevel+1) {
                PlayerPrefs.SetInt("userLevel",currentPlayingLevel+1);
            }
        }
       
    }

    /// <summary>
    /// Reloads the current scene, and Awake picks the next level from the static flags.
    /// </summary>
    public void MoveToNextLevel() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void Restart() {
        
        sceneTransition.SetActive(true);
        SceneTransitioAnim.SetBool("nextScene",true);

        StartCoroutine(restartScene());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so this wait only ends while timeScale is above zero.
    /// </summary>
    IEnumerator restartScene() {
        yield return new WaitForSeconds(1.3f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void InitLevel() {

        if(crown != null) {
            crown.SetActive(false);
        }
        
        // Wraps past the end: with 20 levels, index 20 becomes 0.
        if(currentPlayingLevel >= levels.Length) {
            currentPlayingLevel = 0;
        }

        levelSelecting = false;

        // Shooting stays blocked until SetPause(false) clears this flag.
        blockGame = true;

        PlayerPrefs.SetInt("currentLevel",currentPlayingLevel);
        levels[currentPlayingLevel].SetActive(true);
        enemyToKill = levels[currentPlayingLevel].transform.Find("EnemyCount").childCount;
        defaultEnemyToKill = enemyToKill;

        LevelFinish = false;
        
        // spawn player
        Transform spawnPoint = levels[currentPlayingLevel].transform.Find("spawnPoint");
        player.transform.position = spawnPoint.position;
        player.transform.rotation = Quaternion.Euler(0,0,0);
        // prevPos is set once per scene load, from the first spawn, and RespawnPlayer returns the
        // player there.
        if(prevPos == Vector3.zero) {
            prevPos = player.transform.position;
        }

    }

    /// <summary>
    /// Moves the camera to levelCamOffset as a world position over one second. While cameraTweening
    /// is set, CameraScript stops following.
    /// </summary>
    public void tweenCameraOut() {
        if(levelCamOffset.y > 0f) {
            cameraTweening = true;
            CameraScript.main.transform.DOMove(levelCamOffset,1f).SetEase(Ease.InOutQuart);
        } else {
            cameraTweening = false;
        }
    }

    IEnumerator showTutorial(float time) {
        inmenu = false;
        turorial.SetActive(true);
        yield return new WaitForSeconds(time+0.3f);
        countDown.SetActive(true);
    }

    /// <summary>
    /// On first run the how-to-play panel appears instead, and HowToPlay.IUnderstand calls back
    /// into this method with the flag set.
    /// </summary>
    public void startGameCallBack() {
        if(PlayerPrefs.GetInt("HowToPlay",0) == 0) {
            howtoplay.SetActive(true);
        } else {
            tweenCameraOut();
            StartCoroutine(showTutorial(0.85f));
        }
    }

    /// <summary>
    /// Only starts the transition animation; this method loads no scene itself.
    /// </summary>
    public void NextLevelCallBack() {
        coffeti.SetActive(false);
        sceneTransition.SetActive(true);
        SceneTransitioAnim.SetBool("nextScene",true);
    }

    /// <summary>
    /// Sets levelSelecting so that Awake after the reload takes the level-select path.
    /// </summary>
    public void StartLevelFrom() {
        levelSelecting = true;
        StartScreen.SetActive(false);
        sceneTransition.SetActive(true);
        SceneTransitioAnim.SetBool("nextScene",true);
    }


    public void SetPause(bool value) {

        if(!value) {
            
            blockGame = false;
            pause_btn.SetActive(true);
            Time.timeScale = 1f;
            // Invoke uses scaled time, which runs again now that timeScale is 1. Pausing cancels a
            // pending ClearTab so tab stays true.
            Invoke("ClearTab",0.2f);
        } else {
            
            blockGame = true;
            pause_btn.SetActive(false);
            Time.timeScale = 0f;
            tab = true;
            CancelInvoke("ClearTab");
        }
    }

    private void ClearTab() {
        tab = false;
    }

    public void RestartFromPause() {
        LevelFinish = false;
        // Marking the player dead makes checkLevelProgress ignore kills during the restart delay.
        // Unpausing is needed because the restart wait uses scaled time.
        PlayerController.dead = true;
        SetPause(false);
        Restart();
    }

    public void CamZoom(bool value) {
        if(value) {
            // Calls must pair true with false, or the height drifts by 5 each time.
            CameraScript.main.offset.y += 5;
        } else {
            CameraScript.main.offset.y -= 5;
        }
    }

    public void RespawnPlayer() {
        player.transform.position = prevPos;
        rb.constraints = RigidbodyConstraints.None;
        // Net effect: only rotation stays frozen, and any position freeze is cleared.
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        player.transform.rotation = Quaternion.Euler(0,0,0);
        player.gameObject.SetActive(true);
        pause_btn.SetActive(true);
    }
}
