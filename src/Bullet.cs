using UnityEngine;

/// <summary>
/// Pooled shot: it is never destroyed, only disabled and put back in the pose it had in Awake so it
/// can be used again.
/// </summary>
public class Bullet : MonoBehaviour
{

    float shakePower;
    private float speed = 6.0f;
    private float bouncePower = 2.0f;
    private float lastTime;
    public Rigidbody rb;
    Vector3 originalPosition;
    Quaternion originalRotation;
    public GameObject SparlTrail;

    void Awake()
    {
        originalPosition = transform.position;
        originalRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        //check if its attached to the playet or chillling or time is stoped
        if (gameObject.transform.parent != null || gameObject.activeSelf == false)
        {
            return;
        }
        if (Time.timeScale == 0)
        {
            return;
        }
        // lastTime counts frames, not seconds: Shoot sets it to 200, which is about 3.3 s at 60
        // fps, and paused frames don't count.
        if (lastTime <= 0)
        {
            destroyBulletNoTimer();

        }
        else{
        	lastTime--;
        }
    }

    public void Shoot(float power, Vector3 dir )
    {
    	//when bullet is shoot pair it with sparkel trail special effect
    	
    	if (SparlTrail != null && this.gameObject.layer == 10)
        {
            // Only shots on layer 10 get the sparkle trail.
            SparlTrail.SetActive(true);
        }
       

        // Stronger shots fly faster and knock back harder: power 1 gives speed 9 and bouncePower
        // 7.
        shakePower = power * 5;
        speed = 5 +  (power * 4);
        bouncePower = 2 + ( power * 5 );
        // Update only counts down once the shot has no parent, so unparenting starts its lifetime.
        gameObject.transform.parent = null;
        rb.constraints = RigidbodyConstraints.None;
        rb.velocity = dir * (speed);
     
        lastTime = 200;

        
    }

    void destroyBulletNoTimer()
    {
    	//destoy bullet where if it hit the wall or timer out or etc	
        if (SparlTrail != null)
        {
            SparlTrail.SetActive(false);
        }
        gameObject.SetActive(false);
        transform.position = originalPosition;
        transform.rotation = originalRotation;
        // Frozen and stopped so the pooled shot waits without moving until the next Shoot.
        rb.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Crate")
        {
            Rigidbody crate = col.gameObject.GetComponent<Rigidbody>();

            // Crates are pushed against the contact normal with twice the bouncePower that
            // characters get.
            Vector3 resultBulletForce = -(col.GetContact(0).normal.normalized) * (bouncePower * 2);
            ObjectPooler.instance.spawnFromPool("HitEffect", gameObject.transform.position, Quaternion.LookRotation(col.GetContact(0).normal));
            destroyBulletNoTimer();
            crate.AddForce(resultBulletForce);
        }
        // A crate hit has already been handled above before this check runs.
        if (gameObject.transform.parent != null && GameManager.LevelFinish == true)
        {
            return;
        }
        //if the bullet hits player or enemy the target is knocked back, the bullet is reset and the took hit animation plays
        if ((gameObject.layer == 10 && col.gameObject.tag == "Enemy") || (gameObject.layer == 12 && col.gameObject.tag == "Player"))
        {
            // Layer 10 shots only knock back enemies and layer 12 shots only knock back the
            // player. Knockback replaces the target's velocity instead of adding to it.
            Vector3 resultBulletForce = -col.GetContact(0).normal.normalized * bouncePower;
            Rigidbody target = col.gameObject.GetComponent<Rigidbody>();
            target.velocity = resultBulletForce;
            destroyBulletNoTimer();

            ObjectPooler.instance.spawnFromPool("HitEffect", col.transform.position, Quaternion.LookRotation(col.GetContact(0).normal));
            // The target needs an Animator with a tookHit bool.
            col.gameObject.GetComponent<Animator>().SetBool("tookHit", true);

        }

    }
    void OnTriggerEnter(Collider col)
    {
        // Switches only absorb layer 10 shots.
        if(col.gameObject.tag == "Switch" && this.gameObject.layer == 10){
            destroyBulletNoTimer();
        }
    }

    
}
