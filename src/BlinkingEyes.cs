/*
 * Eye object tagged with a pet type; its renderer is hidden on wake.
 */
using UnityEngine;

public class BlinkingEyes : MonoBehaviour
{

    public PET petName;

    protected void Awake() {
        renderer.enabled = false;
    }
}
