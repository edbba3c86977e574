/*
 * Popup showing an image, a localized title and message, scaling in from zero over 1.5 seconds;
 * ToGameScene only returns to the previous scene once that tween has finished and SetVisible has
 * run.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;

public class LPSPopup : MonoBehaviour {
	public LocalizedLabel _title;
	public LocalizedLabel _message;
	public tk2dSprite _popupImage;

	public GameObject Visuals;
	
	bool isVisible = false;
	
	public void ToGameScene() {
		// This is here to prevent popups from being closed prematurely
        if (isVisible) {
			AppManager.Singleton.LoadPreviousScene();
		}
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
	}
	
	public void Show(string popupName, string title, string popupText, bool playAudio = true) {
		Visuals.SetActive(true);
		
        // An empty name keeps the sprite already set.
        if (popupName != string.Empty) {
            _popupImage.SetSprite(popupName);
        }
		
		_title.Key = title;
		
		_message.Key = popupText;
		
		// When the scale-in ends the tween calls SetVisible on this object, which unlocks
		// ToGameScene.
		iTween.ScaleFrom(Visuals, iTween.Hash("time", 1.5f, "scale", Vector3.zero, "oncomplete", "SetVisible", "oncompletetarget", gameObject));
	
		if (playAudio) {
			AudioManager.Instance.PlayAudioFromResource("Sounds/popup");
		}
	}
	
	public void Hide() {
		iTween.ScaleTo(Visuals, iTween.Hash("time", 1.5f, "scale", Vector3.zero));
		
		BoxCollider collider = gameObject.GetComponentInChildren<BoxCollider>();
		collider.enabled = false;
	}
	
	void SetVisible() {
		isVisible = true;
	}
}
