/*
 * Sets up one level-select button from the saved "userLevel" unlock and starts that level when
 * clicked. Buttons below the unlock show as finished, the one equal to it as ready, and those
 * above it as locked. For example, with userLevel 3, buttons 0–2 are finished, 3 is ready and 4
 * onward are locked. Labels show the level number plus one.
 */
using TMPro;
using UnityEngine;

public class LevelButtonScript : MonoBehaviour
{
    public int level;
    private int txtLevel;
    public GameObject cont_Finish;
    public GameObject cont_Ready;
    public GameObject cont_Locked;
    public GameObject cont_overlay;
    
    private void Awake() {
        txtLevel += level + 1;
        if(level > PlayerPrefs.GetInt("userLevel",0)) {
            // is locked
            cont_Finish.SetActive(false);
            cont_Ready.SetActive(false);
            cont_Locked.SetActive(true);
        } else {
            // if unlocked
            cont_Finish.SetActive(true);
            cont_Finish.transform.Find("txt_shadow").GetComponent<TextMeshProUGUI>().text = txtLevel.ToString();
            cont_Finish.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = txtLevel.ToString();
            cont_Ready.SetActive(false);
            cont_Locked.SetActive(false);
            if(level == PlayerPrefs.GetInt("userLevel",0)) {
                cont_Finish.SetActive(false);
                cont_Ready.SetActive(true);
                cont_Ready.transform.Find("txt_shadow").GetComponent<TextMeshProUGUI>().text = txtLevel.ToString();
                cont_Ready.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = txtLevel.ToString();
                cont_Locked.SetActive(false);
            }
        }
    }

    private void Start() {
        // GameManager's Awake has already loaded currentLevel from PlayerPrefs, so this marks the
        // last level played.
        if(level == GameManager.currentLevel) {
            cont_overlay.SetActive(true);
        }
    }

    /// <summary>
    /// The button's OnClick: plays this level from the level select unless Awake showed it locked.
    /// </summary>
    public void PlayLevel() {
        if(cont_Locked.activeSelf) {
            return;
        }
        GameManager.currentPlayingLevel = level;
        // These statics survive the reload that StartLevelFrom triggers. GameManager's Awake then
        // hides the level stored in leveltodisable and starts the chosen one.
        GameManager.leveltodisable = GameManager.currentLevel;
        GameManager.root.StartLevelFrom();
    }
}
