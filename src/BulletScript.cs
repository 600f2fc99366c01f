/*
 * Moves a projectile in a straight line once Shoot detaches it from its parent, and lets it run
 * for 300 physics steps. When it hits a body on layer 9 or 11, it knocks that body back, spawns a
 * pooled hit effect and sets the body's "tookHit" animator flag. Before Shoot runs, FixedUpdate
 * leaves the projectile alone.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    private float lastTime;
    private Vector3 dir;
    private Vector3 originalPosition;
    private Quaternion originalRotation;
    private float speed = 6;
    private float bouncePower = 2;

    private void Awake() {
        originalPosition = transform.position;
        originalRotation = transform.rotation;
    }

    /// <summary>
    /// A stronger charge gives a faster, harder-hitting shot: force 0.5 gives speed 5 + 2 = 7 and
    /// bouncePower 2 + 2.5 = 4.5. Clearing the parent is what lets FixedUpdate start moving it.
    /// </summary>
    public void Shoot(float force,Vector3 bdir) {
        lastTime = 300;
        gameObject.transform.parent = null;
        speed = 5 + force * 4;
        bouncePower = 2 + force * 5;
        dir = bdir;
    }

    
    private void FixedUpdate() {
        if(transform.parent != null || !gameObject.activeSelf) {
            return;
        }

        if(lastTime <= 0) {
            destroyBulletNoTimer();
            return;
        }
        lastTime -= 1;
        transform.position += dir * speed *  Time.fixedDeltaTime;
    }

    private void OnCollisionEnter(Collision col) {
        if(transform.parent != null && GameManager.LevelFinish) {
            return;
        }

        if(col.gameObject.layer == 11 || col.gameObject.layer == 9) {
            // This local replaces the struck body's velocity rather than adding to it, pointing
            // opposite the first contact normal and scaled by bouncePower.
            Vector3 dir = -col.GetContact(0).normal.normalized * bouncePower;
            Rigidbody rigidbdy =  col.gameObject.GetComponent<Rigidbody>();
            
            rigidbdy.velocity = dir;
            destroyBulletNoTimer();


            ObjectPooler.instance.spawnFromPool("HitEffect",col.transform.position,Quaternion.LookRotation(col.GetContact(0).normal),null);
            col.gameObject.GetComponent<Animator>().SetBool("tookHit",true);
        }
    }

    /// <summary>
    /// Disables the object instead of destroying it and restores the position and rotation taken in
    /// Awake, so the next activation starts from that pose.
    /// </summary>
    private void destroyBulletNoTimer()
    {
        gameObject.SetActive(false);
        transform.position = originalPosition;
        transform.rotation = originalRotation;
    }

  
}
