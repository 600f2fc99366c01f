/*
 * Saves that the how-to-play screen was seen, then continues starting the game.
 */
using UnityEngine;

public class HowToPlay : MonoBehaviour
{
    public void IUnderstand() {
        PlayerPrefs.SetInt("HowToPlay",1);
        GameManager.root.startGameCallBack();
    }
}
