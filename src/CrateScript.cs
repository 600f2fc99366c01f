/*
 * Lets a crate that falls below y = -1 pass through colliders and removes it half a second later.
 */
using UnityEngine;

public class CrateScript : MonoBehaviour
{
    public BoxCollider col;
    private void FixedUpdate() {
        if(transform.position.y < -1) {
            col.isTrigger = true;
            Destroy(gameObject,.5f);
            return;
        }
    }
}
