/*
 * Keeps the camera at a fixed height above its target and follows it on x and z with a set offset.
 * Following stops while GameManager.cameraTweening is set, so a tween can move the camera without
 * being overridden.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    private Transform myTransform;

    public static CameraScript main;

    private void Awake() {
        main = this;
        myTransform = GetComponent<Transform>();
        // target must already be assigned at load, because focusOffset reads target.position.
        focusOffset();
    }

    private void LateUpdate() {
        if(target == null || GameManager.cameraTweening) {
            return;
        }
        focusOffset();
    }

    /// <summary>
    /// Example: target (3,0,4) with offset (0,10,-6) gives (3,10,-2). Passing dontSet returns that
    /// point without moving the camera.
    /// </summary>
    public Vector3 focusOffset(bool dontSet = false) {
        Vector3 newPos = myTransform.position;
        newPos.x = target.position.x + offset.x;
        newPos.z = target.position.z + offset.z;
        newPos.y = offset.y;
        if(!dontSet) {
            myTransform.position = newPos;
        }
        return newPos;
    }

   

}
