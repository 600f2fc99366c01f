/*
 * Passes Time.time to every shader as the global float unityTime after each frame's updates.
 */
using UnityEngine;

public class TCP2_ShaderUpdateUnityTime : MonoBehaviour {

	void LateUpdate () {
		// Set Unity Time
		Shader.SetGlobalFloat("unityTime", Time.time);
	}
}
