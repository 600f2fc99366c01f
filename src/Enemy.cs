/*
 * Drives one arena enemy. It aims a turret at its target, charges a bullet at its fire point and
 * fires it, and shows an edge-of-screen icon while it is off screen. Awake registers the enemy in
 * the static enemies list and builds the icon on the Canvas. startShoot re-arms firing after
 * shootInterval. When the enemy is knocked below y = -1, it lowers GameManager.enemyToKill and
 * asks GameManager to check level progress. Hitting a wall fast enough stuns it for 2.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    public Transform target;
    private Transform storeTarget;
    public Transform partToRoate;
    private float pressStart;
    public Rigidbody rb;
    public Transform firePoint;
    private GameObject bulletGo;
    private float chargeBall;
    private bool shootStarted;
    private bool isShooting;
    private GameObject icon;
    private GameObject iconPrefab;
    private GameObject canvas;
    public Material materialColor;
    private Animator hitAnim;
  
    private Image iconImg;
    private RectTransform iconRecTransform;
    private RectTransform canvasRecTransfrom;
    
    /// <summary>
    /// Static, so it outlives scene reloads; entries are added in Awake and removed in OnDestroy.
    /// </summary>
    public static List<Enemy> enemies = new List<Enemy>();
    private float targetCharge = 0.5f;
    public float shootInterval = 1;
    public bool followTarget = true;
    public float range = 10f;
    /// <summary>
    /// Stays true unless distanceTarget makes UpdateTarget turn it off by range.
    /// </summary>
    private bool canShot = true;
    public bool distanceTarget;
    private bool stunned;
    public GameObject StunnedEffect;

    private void Awake() {
        enemies.Add(this);
        canvas = GameObject.Find("Canvas");
        iconPrefab = Resources.Load<GameObject>("EnemyIcon");
        icon = GameObject.Instantiate(iconPrefab,canvas.transform);
        icon.SetActive(false);
        materialColor = transform.Find("playerGFX").transform.Find("bodyPivot").transform.Find("Sphere").GetComponent<MeshRenderer>().material;
        hitAnim = GetComponent<Animator>();
        iconImg = icon.GetComponent<Image>();
        iconRecTransform = icon.GetComponent<RectTransform>();
        canvasRecTransfrom = canvas.GetComponent<RectTransform>();
        storeTarget = target;
    }

    private void Start() {
        StartCoroutine(startShoot(shootInterval));
        iconImg.color = materialColor.color * 1.5f;
        if (distanceTarget)
        {
            InvokeRepeating("UpdateTarget", 0f, 0.5f);
        }
    }
    
    /// <summary>
    /// Compares the single target's distance with range. With range 10, a distance of 8 allows
    /// shooting and 12 blocks it. A null target leaves canShot as it was.
    /// </summary>
    void UpdateTarget()
    {
        if (target == null)
        {
            return;
        }
        float shortestDistance = Mathf.Infinity;
        float distanceToTarget = Vector3.Distance(transform.position, target.position);
        if (distanceToTarget < shortestDistance)
        {
            shortestDistance = distanceToTarget;
        }
        if (shortestDistance <= range)
        {
            canShot = true;
            return;
        }

        canShot = false;
    }

    private void OnDestroy() {
        enemies.Remove(this);
        if(icon != null) {
            Destroy(icon);
        }
    }

    /// <summary>
    /// Re-arms firing after the delay and draws a new charge threshold between 0.2 and 0.8 seconds
    /// of charging.
    /// </summary>
    IEnumerator startShoot(float time) {
        yield return new WaitForSeconds(time);
        shootStarted = true;
        targetCharge = Random.Range(0.2f,0.8f);
    }

    private void FixedUpdate() {
        // Knocked off the arena: counted once, then removed.
        if(transform.position.y < -1) {
            gameObject.SetActive(false);
            // The decrement comes before checkLevelProgress so the check sees the updated count.
            GameManager.enemyToKill--;
            GameManager.root.checkLevelProgress();
            Destroy(gameObject);
            return;
        }

        if(target == null) {
            return;
        }

        if(PlayerController.dead || stunned) {
            return;
        }

        Quaternion lookRotation = Quaternion.LookRotation(target.position - partToRoate.position);
        // Time.deltaTime here is the fixed step. Only the yaw is kept, so the turret turns flat
        // toward the target.
        Vector3 rotation = Quaternion.Lerp(partToRoate.rotation,lookRotation,Time.deltaTime * 11).eulerAngles;

        if(followTarget) {
            partToRoate.rotation = Quaternion.Euler(0,rotation.y,0);
        }

        // Aiming above still runs while the game is blocked; the icon and shooting do not.
        if(GameManager.blockGame) {
            return;
        }

        UpdateIcon();
        


        if(canShot) {
            if(shootStarted) {
                pressStart = Time.time;
                // The bullet is parented to the enemy, so it rides along while charging until its
                // Shoot releases it.
                bulletGo = ObjectPooler.instance.spawnFromPool("EnemyBullet",firePoint.position,firePoint.rotation,gameObject.transform);
                shootStarted = false;
                isShooting = true;
            } else if(isShooting) {
                bulletGo.layer = 12; // stop colliding with enemies
                chargeBall = Time.time - pressStart;
                if(chargeBall > 1) {
                    chargeBall = 1;
                }
                // The bullet grows from 0.26 to 0.6 over one second: a charge of 0.5 gives 0.26 +
                // 0.17 = 0.43.
                float size = 0.26f + (chargeBall * 0.34f );
                bulletGo.transform.localScale = new Vector3(size,size,size);

                if(chargeBall > targetCharge) {
                    isShooting = false;
                    // Fires along the enemy root's forward direction, not the rotated part's,
                    // passing the capped charge time as the force.
                    bulletGo.GetComponent<Bullet>().Shoot(chargeBall, transform.forward.normalized);
                    StartCoroutine(startShoot(shootInterval));
                }
            }
        } 

        
    }

    /// <summary>
    /// Example: viewport (1.2, 0.5) is shifted to (0.7, 0) and clamped to (0.45, 0). An axis at the
    /// 0.45 edge means the enemy is outside the inner 90% of the screen, so the icon shows. It
    /// points along atan2(0, 0.25) = 0 degrees (right) and sits at 0.45 × canvas width. Inside that
    /// band no axis reaches 0.45, and the icon is hidden.
    /// </summary>
    private void UpdateIcon() {
        float offScreen = 0.5f;
        float distToCenter = 0.45f;
        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
        pos.z = 0;
        pos.x -= offScreen;
        pos.y -= offScreen;
        Vector3 tmpPos = new Vector3(pos.x,pos.y,0);
        pos.x = Mathf.Clamp(pos.x,-distToCenter,distToCenter);
        pos.y = Mathf.Clamp(pos.y,-distToCenter,distToCenter);
        if(Mathf.Max(Mathf.Abs(pos.x),Mathf.Abs(pos.y)) != distToCenter) {
            icon.SetActive(false);
            return;
        }

        icon.SetActive(true);
        float angle = Mathf.Atan2(tmpPos.y-pos.y,tmpPos.x-pos.x) * 180 / Mathf.PI;
        iconRecTransform.rotation = Quaternion.Euler(0,0,angle);
        iconRecTransform.localPosition = new Vector3(pos.x * canvasRecTransfrom.rect.width,pos.y*canvasRecTransfrom.rect.height,-2);
    }  
    
    /// <summary>
    /// Clears the "tookHit" flag that a bullet sets on impact.
    /// </summary>
    public void diableHitAnim() {
        hitAnim.SetBool("tookHit",false);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position,range);
    }

    private void OnCollisionEnter(Collision other) {
        if(other.gameObject.tag == "Wall")
        {
            // A squared speed above 42 means about 6.5 units per second. While stunned,
            // FixedUpdate skips aiming and shooting. A second hit starts another timer, but the
            // first timer to finish ends the stun.
            if(rb.velocity.sqrMagnitude > 42f)
            {
                StunnedEffect.SetActive(true);
                stunned = true;
                StartCoroutine(UnStunn());
            }
        }
    }

    IEnumerator UnStunn() {
        yield return new WaitForSeconds(2.2f);
        StunnedEffect.SetActive(false);
        stunned = false;
    }
}
