/*
 * Starts the first tk2d sprite animator found on the object or its children, if any, then fires
 * the callback after _duration seconds, however long the animation runs.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays for _duration seconds, then calls back once.
/// </summary>
public class LPSFoodshopAnimation : MonoBehaviour {
    public float _duration = 2f;

    public void StartAnimation(Callback callback) {
        StartCoroutine(Play(callback));
    }

    IEnumerator Play(Callback callback) {
        tk2dSpriteAnimator animator = GetComponentInChildren<tk2dSpriteAnimator>();
        if (animator) {
            animator.Play();
        }
        yield return new WaitForSeconds(_duration);
        callback();
    }
}
