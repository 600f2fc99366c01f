/*
 * Anchors the player in place for a fixed time when they enter this trigger while it is inactive.
 * OnTriggerEnter hides the arrow, shows the shield and glow, tweens the player onto the anchor
 * over 0.1 seconds and freezes their Rigidbody. Update drains the progress image while active, and
 * the unAnchorPlayer coroutine later hides it and lets the player move again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnchorShoot : MonoBehaviour
{
    Transform pin;
    public GameObject Shield;
    public ParticleSystem ap;
    public GameObject gowingPower;
    public float waitTime=12;
    public GameObject arrow;
    private float startWaitTime;
    bool actived = false;
    Rigidbody rb;
    public Image progressTime;
    void Awake()
    {
        pin = GetComponent<Transform>();
        // waitTime counts down in Update, so the full duration is kept here for the fill ratio and
        // the coroutine delay.
        startWaitTime = waitTime;
    }
    void Update()
    {
        if (actived)
        {
            waitTime -= Time.deltaTime;
            // For example, with 6 of 12 seconds left the fill is 0.5.
            progressTime.fillAmount = waitTime / startWaitTime;
            
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player" && actived == false)
        {
            if (rb == null)
            {
                rb = col.GetComponent<Rigidbody>();
            }
            if (arrow != null)
            {
                arrow.SetActive(false);
            }
            
            Shield.SetActive(true);
            col.transform.DOMove(pin.transform.position, 0.1f, false).SetEase(Ease.InOutQuad);
            rb.constraints = RigidbodyConstraints.FreezeAll;
            // The same Rigidbody is passed in so the coroutine releases the body it froze.
            StartCoroutine(unAnchorPlayer(startWaitTime, rb));
            
            gowingPower.SetActive(true);
            actived = true;
            progressTime.gameObject.SetActive(true);
        }
    }

    IEnumerator unAnchorPlayer(float time, Rigidbody rb)
    {
        
        yield return new WaitForSeconds(time);
        progressTime.gameObject.SetActive(false);
       
        rb.constraints = RigidbodyConstraints.None;
        // Only rotation stays frozen after release.
        rb.constraints =  RigidbodyConstraints.FreezeRotation;
        ap.Stop();
        
       
    }
}
