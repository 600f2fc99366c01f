using UnityEngine;

/// <summary>
/// The player's script; dead stops the enemies and keeps level progress from being recorded.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static bool dead;

    private void Awake() {
        // A restart marks the player dead before the reload; the new player is alive again.
        dead = false;
    }
}
