/*
 * Lantern overlay that on Start finds the eye objects whose pet type is among the current room's
 * pets, shows them and blinks each one forever in its own coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanternPopup : MonoBehaviour {
    public Transform _lantern;

    private List<Transform> _eyes = new List<Transform>();

    public float delay = 3.0f;
    public float delayVariance = 1.0f;
    public float blinkTime = 0.1f;

    protected void Start() {
        BlinkingEyes[] allEyes = (BlinkingEyes[])FindObjectsOfType(typeof(BlinkingEyes));

        for (int i = 0; i < allEyes.Length; i++) {
            foreach (LPSPet p in LPSGameManager.Singleton.Rooms[LPSGameManager.Singleton.CurrentRoomIndex].Pets) {
                if (allEyes[i].petName == p._petType) {
                    _eyes.Add(allEyes[i].transform);
                    break;
                }
            }
        }

        foreach(Transform t in _eyes) {
            t.renderer.enabled = true;

            StartCoroutine(BlinkEyes(t));
        }
    }

    public void SetLanternPosition(Vector3 position) {
        // Keeps the lantern's own depth and takes only x and y from the given position.
        position.z = _lantern.position.z;
        _lantern.position = position;
    }

    private IEnumerator BlinkEyes(Transform eyes) {
        Vector3 originalScale = eyes.localScale;
        while (true) {
            // Waits delay plus a random offset within half the variance either way, 2.5 to 3.5
            // seconds by default, then shrinks the eyes to zero for blinkTime and restores their
            // scale.
            yield return new WaitForSeconds(delay + Random.Range(-delayVariance / 2.0f, delayVariance / 2.0f));
            eyes.localScale = Vector3.zero;
            yield return new WaitForSeconds(blinkTime);
            eyes.localScale = originalScale;
        }
    }
}
