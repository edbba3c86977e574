/*
 * Scene view for one room type: Start collects the pet views under the pet collection, shows only
 * those whose type has a pet in the matching model room, links each to that pet and starts its
 * idle animation, then starts background audio and subscribes to the Android alert event. The back
 * button asks for confirmation through that alert, and any answer but the localized no loads the
 * start menu.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;

public class LPSRoomView : MonoBehaviour {
	public ROOM _roomType;
	
	protected LPSRoom _room;
	
	public GameObject _petCollection;
	
	protected List<LPSPetView> _pets = new List<LPSPetView>();
    public string RoomSpecificAudio = string.Empty;

    public virtual void Start() {
        LPSPetView[] pets = _petCollection.GetComponentsInChildren<LPSPetView>();
        for (int i = 0; i < pets.Length; i++) {
            _pets.Add(pets[i]);
        }
		
		// A room of this type must be registered with the manager, as the loop below reads its
		// pets.
		_room = LPSGameManager.Singleton.GetRoomByType(_roomType);
		foreach (LPSPetView p in _pets) {
			p.gameObject.SetActive(false);
			foreach(LPSPet b in _room.Pets) {
				if (b._petType == p._petType) {
					p.gameObject.SetActive(true);
                    p.Pet = b;
					p.StartAnimation();
					break;
				}
			}
		}

        PlayAudio();

        EtceteraAndroidManager.alertButtonClickedEvent += HandleAlertButtonClickedEvent;
    }

    protected virtual void PlayAudio() {
        AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/lps_loop2");
    }
	
	void StopAudio() {
		AudioManager.Instance.StopAudio();
	}

	void LoadPreviousScene() {
		AppManager.Singleton.LoadPreviousScene();
	}
	
	/// <summary>
	/// Back Click
	/// </summary>
	public void BackClick() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");

		string title = LanguageManager.Singleton.GetValue("msgAreYouSureTitle");
		string message = LanguageManager.Singleton.GetValue("msgAreYouSure");
		string yes = LanguageManager.Singleton.GetValue("msgYes");
		string no = LanguageManager.Singleton.GetValue("msgNo");

		EtceteraAndroid.showAlert(title, message, yes, no);
	}

	private void HandleAlertButtonClickedEvent (string obj)
	{
		if (!obj.Equals(LanguageManager.Singleton.GetValue("msgNo"))) {
            AppManager.Singleton.LoadScene("scene_LPS_start_menu");
		}
	}

	/// <summary>
	/// Info Click
	/// </summary>
	public void InfoClick() {
		AppManager.Singleton.LoadScene("Scene_INST");
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
	}
	
	public void PopupCloseClick() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		
        // Deactivates the popup object outright instead of running its Hide tween.
        FindObjectOfType<LPSPopup>().gameObject.SetActive(false);

		switch( LPSGameManager.Singleton._lastClickedItem ) {
		case ITEM.HAT:
		case ITEM.CLOCK:
		case ITEM.GIFT:
		case ITEM.BAG:
		case ITEM.LANTERN:
		case ITEM.CAKE:
			// Item popups return to the previous scene after one second, with audio stopped just
			// before; ITEM7, the milkshake and anything else leave the scene loaded.
			Invoke("LoadPreviousScene",1.0f);
			Invoke("StopAudio",0.99f);
		break;
		case ITEM.ITEM7:
		case ITEM.MILKSHAKE:
		default:
			break;
		}
		
	}
}
