/*
 * Plays the transition before the game, in one of two modes, and ends by calling the given
 * callback. The default mode reveals the X-ray sprite by stepping its clip rectangle through fixed
 * fractions. The fly-through mode zooms the camera onto the first path point, then tweens it
 * through the remaining points one by one. MoveToNextTarget is reached again through iTween's
 * oncomplete until the path runs out.
 */
using System.Collections;
using Jalvanor.Thylacine.Commons.Util;
using UnityEngine;

public class XrayAnimation : MonoBehaviour
{
    public delegate void Callback();

    public tk2dCamera _camera;
    public Transform[] _cameraPath;
    public LayerMask _layerMask;
    public tk2dClippedSprite _xRaySprite;
    public float _zoomFactor = 2f;
    public float _waitTime = 1.0f;
    public float _moveTime = 2f;
    /// <summary>
    /// Clip fractions, stepped in order by ShowXRay.
    /// </summary>
    readonly float[] floats =  { 0.0f, 0.22f, .46f, 0.64f, 0.88f, 1.0f };

    private Callback _callback;
    private int _index;

    public void StartAnimation(Callback callback, bool flytrough = false)
    {
        _callback = callback;
        
        GeneralUtil.HideMask(_camera, _layerMask);
        // The fly-through needs a path; without one it logs, calls back at once and destroys this
        // object.
        if(flytrough)
        {
            if (_cameraPath == null || _cameraPath.Length == 0)
            {
                Debug.LogError("Provide camera path");
                callback();
                Destroy(gameObject);
                return;
            }
            StartZoom();
        }
        else
        {
            StartCoroutine(ShowXRay());  
        }
    }

    /// <summary>
    /// First moves the top-right clip edge through the six fractions every 1.5 s, then the
    /// bottom-left edge every 1 s, for 15 s in total before the callback.
    /// </summary>
    IEnumerator ShowXRay()
    {
        Vector2 clip = Vector2.one;
        
        for (int i = 0; i < floats.Length; ++i)
        {
            clip.y = floats[i];
            _xRaySprite.clipTopRight = clip;
            
            yield return new WaitForSeconds(1.5f);
        }

        clip = Vector2.zero;
        
        for (int i = 0; i < floats.Length; ++i)
        {
            clip.y = floats[i];
            _xRaySprite.clipBottomLeft = clip;

            yield return new WaitForSeconds(1.0f);
        }

        DoCallback();
    }

    private void StartZoom()
    {
        StartCoroutine(CameraZoom());
    }

    IEnumerator CameraZoom()
    {
        Vector3 startPos = _camera.gameObject.transform.position;
        // _index is 0 on the first run, so the zoom aims at the first path point.
        Vector3 endPos = _cameraPath[_index].position;

        float startZoom = _camera.ZoomFactor;
        float zoom = _camera.ZoomFactor;

        while (zoom < _zoomFactor)
        {
            _camera.ZoomFactor = zoom;
            _camera.gameObject.transform.position = new Vector3(
                Mathf.Lerp(startPos.x, endPos.x, (zoom - startZoom) / (_zoomFactor - startZoom)),
                Mathf.Lerp(startPos.y, endPos.y, (zoom - startZoom) / (_zoomFactor - startZoom)),
                Mathf.Lerp(startPos.z, endPos.z, (zoom - startZoom) / (_zoomFactor - startZoom)));
            yield return 0;
            zoom += Time.deltaTime * 2;
        }

        MoveToNextTarget();
    }

    void MoveToNextTarget()
    {
        // With a single path point, the zoom is the whole trip, and the callback follows after
        // _waitTime.
        if ((++_index) >= _cameraPath.Length)
        {
            Invoke("DoCallback", _waitTime);
            return;
        }

        // Each hop waits _waitTime, moves over _moveTime, then iTween calls MoveToNextTarget on
        // this object by name.
        iTween.MoveTo(_camera.gameObject, iTween.Hash("time", _moveTime, "delay", _waitTime, "position", _cameraPath[_index], "oncompletetarget", gameObject, "oncomplete", "MoveToNextTarget"));
    }

    void DoCallback()
    {
        _callback.Invoke();
    }
}
