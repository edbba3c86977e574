using UnityEngine;

/// <summary>
/// Runs out of the room from where the tapped pet stood, then calls back once.
/// </summary>
public class LPSRunningPet : MonoBehaviour {
    public float _exitX = 2f;
    public float _runTime = 1f;

    private Callback _callback;

    public void LeaveRoom(GameObject pet, Callback callback) {
        _callback = callback;
        transform.position = pet.transform.position;
        iTween.MoveTo(gameObject, iTween.Hash("x", _exitX, "time", _runTime, "easetype", iTween.EaseType.linear, "oncomplete", "RunComplete"));
    }

    void RunComplete() {
        Callback callback = _callback;
        _callback = null;
        if (callback != null) {
            callback();
        }
    }
}
