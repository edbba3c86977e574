/*
 * Shows the renderer of any object tagged spawnable that enters this trigger.
 */
using UnityEngine;

public class LPSSpawner : MonoBehaviour {
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "spawnable") {
			other.gameObject.renderer.enabled = true;
		}
	}
}
