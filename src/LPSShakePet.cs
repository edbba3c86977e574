/*
 * Holds a shaker reference and, when Target is set, moves this object linearly over one second to
 * the target's x and y, sending TargetComplete when done.
 */
using UnityEngine;

public class LPSShakePet : MonoBehaviour {
	private GameObject _target;
	
	private LPSPetShaker _petShaker;

    void Start() {
    }

	public LPSPetShaker PetShaker {
		get {
			return _petShaker;
		}
		
		set {
			_petShaker = value;
		}
	}

	public GameObject Target {
		get {
			return _target;
		}
		
		set {
			_target = value;
		
			iTween.MoveTo(gameObject, iTween.Hash("x", _target.transform.position.x,"y", _target.transform.position.y, "time", 1.0f, "easeType", iTween.EaseType.linear, "oncomplete", "TargetComplete"));
		}
	}
}
