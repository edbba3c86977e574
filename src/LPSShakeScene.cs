using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

public class LPSShakeScene : MonoBehaviour
{
    public GameObject _spiral;
    public int _spiralRotationSpeed;
    
    // Use this for initialization
    void Start()
    {
        AudioManager.Instance.StopBackgroundAudio();
    }

    // Update is called once per frame
    void Update()
    {
        // Rotates at _spiralRotationSpeed degrees per second, independent of frame rate.
        _spiral.transform.Rotate(Vector3.back, _spiralRotationSpeed * Time.deltaTime);
    }
}
