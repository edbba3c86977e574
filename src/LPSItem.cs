/*
 * Clickable item in a room: a click disables all clickables, records the item in the game manager
 * and opens the shared popup with the item's image, title and message keys. The clock grants an
 * extra turn and blocks the clock, the bag marks the current room to stay inactive at the next
 * room distribution, the milkshake sets its flag and loads the game scene, and the lantern first
 * shows a lantern overlay and waits two seconds. From Start, the item also punches its scale after
 * each random 3 to 5 second wait.
 */
using UnityEngine;
using System.Collections;

public class LPSItem : MonoBehaviour {
	private const string _hatImage = "hat";
	private const string _clockImage = "clock";
	private const string _giftImage = "gift";
	private const string _bagImage = "bag";
	private const string _lanternImage = "lantern";
	private const string _cakeImage = "cake";
	
	public ITEM _item;
	
	public bool _fixedPosition;
	
	float _interval;

    public LanternPopup lanternPopup;

    /// <summary>
    /// Item Click.
    /// </summary>
    public void ItemClick() {
        LPSGameManager.DisableClickables();
        // Recorded so the room view's popup close handler can tell whether to return to the
        // previous scene.
        LPSGameManager.Singleton._lastClickedItem = _item;
        switch( _item ) {
        case ITEM.HAT:
            ShowPopup(_hatImage, "ttl_hat", "msg_hat");
            Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");
            break;
        case ITEM.CLOCK:
            ShowPopup(_clockImage, "ttl_clock", "msg_clock");
            LPSGameManager.Singleton._extraTurn = true;
            LPSGameManager.Singleton._blockClock = true;
            Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");
            break;
        case ITEM.GIFT:
            ShowPopup(_giftImage, "ttl_gift", "msg_gift");
            Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");
            break;
        case ITEM.BAG:
            ShowPopup(_bagImage, "ttl_bag", "msg_bag");
            // Stores the index of the current room, which DistributeRooms will then keep inactive
            // alongside its random pick.
            LPSGameManager.Singleton._extraRoomToDisable = LPSGameManager.Singleton.CurrentRoomIndex;
            Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");
            break;
        case ITEM.LANTERN:
            StartCoroutine(LanternAction());
            break;
        case ITEM.CAKE:
            ShowPopup(_cakeImage, "ttl_cake", "msg_cake");
            Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");
            break;
        case ITEM.ITEM7:
            break;
        case ITEM.MILKSHAKE:
            LPSGameManager.Singleton._toMilkshake = true;
            AppManager.Singleton.LoadScene("scene_LPS_game");
            break;
        default:
            break;
        }
    }

	void Start() {
		StartShake();
	}

	/// <summary>
	/// Starts the item shake action.
	/// </summary>
	public void StartShake() {
		StartCoroutine(Shake());
	}
	
	IEnumerator Shake() {
		while(true) {
			// Each item draws its own wait, between 3 and 5 seconds, before the next punch.
			_interval = UnityEngine.Random.Range(3.0f,5.0f);
			yield return new WaitForSeconds(_interval);
			iTween.PunchScale(gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 2.0f));
		}
	}
	
	IEnumerator LanternAction() {
        Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PauseBackgroundAudio();
        Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/lps_suspense2");

        // The overlay copy places its lantern at this item; after two seconds the regular popup
        // opens.
        LanternPopup popup = (LanternPopup)Instantiate(lanternPopup);

        popup.SetLanternPosition(transform.position);
		yield return new WaitForSeconds(2.0f);

		ShowPopup(_lanternImage,"ttl_lantern","msg_lantern");
	}
	
	private void ShowPopup(string popupName, string title, string popupText) {
		// Needs an LPSPopup in the scene; audio is off because each case plays its own sound.
		LPSPopup popup = FindObjectOfType<LPSPopup>() as LPSPopup;
		popup.Show(popupName, title, popupText, false);
	}
}
