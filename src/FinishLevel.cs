/*
 * An empty component whose Awake does nothing.
 */
using UnityEngine;

public class FinishLevel : MonoBehaviour
{
   
    private void Awake() {
        
    }
}
