/*
 * Clickable pet in a room scene: a click plays a sound, hides the pet's meshes, disables all
 * clickables and moves its model pet to another room, then lets an optional running pet animate
 * out before returning to the previous scene. The room view assigns Pet and starts the idle loop,
 * which after each random 2 to 6 second wait plays a child sprite animator or punches the scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LPSPetView : MonoBehaviour {
	/// <summary>
	/// The pet type.
	/// </summary>
	public PET _petType;
	
	LPSPet _pet;

    /// <summary>
    /// Gets or sets the pet belonging to us.
    /// </summary>
    /// <value>The pet.</value>
    public LPSPet Pet {
        get { return _pet; }
        set { _pet = value; }
    }

    public LPSRunningPet _runningPet;
	
	float _interval;
	
	/// <summary>
	/// Pet Click.
	/// </summary>
	public void PetClick() {
        Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.PlayAudioFromResource("Sounds/item");

        MeshRenderer[] kids = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in kids) {
            r.enabled = false;
        }
        LPSGameManager.DisableClickables();
		// See whether an empty room is available
		int emptyRoomIndex = -1;
		for( int i = 0; i < LPSGameManager.Singleton.Rooms.Count; i++) {
            // First choice is a room with no static pets whose type differs from the pet's current
            // room.
            if (LPSGameManager.Singleton.Rooms[i].StaticPetCount == 0 && LPSGameManager.Singleton.Rooms[i]._roomType != _pet.Room._roomType) {
                emptyRoomIndex = i;
                break;
            }
		}
		// No empty rooms available? Choose a different one
		if (emptyRoomIndex < 0) {
			// Otherwise random rooms are drawn until one differs from the current room and holds
			// at most one static pet.
			do {
				emptyRoomIndex = new System.Random().Next(0,LPSGameManager.Singleton.Rooms.Count);
			} while(LPSGameManager.Singleton.Rooms[emptyRoomIndex]._roomType == _pet.Room._roomType || LPSGameManager.Singleton.Rooms[emptyRoomIndex].StaticPetCount > 1);
		}
		// Move the pet; yay!
        LPSGameManager.Singleton.MovePet(_pet, LPSGameManager.Singleton.Rooms[emptyRoomIndex]);

        LeaveRoom();
	}

    private void LeaveRoom() {
        if (_runningPet != null) {
            _runningPet.gameObject.SetActive(true);
            // ToGame is handed to the running pet's LeaveRoom; without a running pet it runs at
            // once.
            _runningPet.LeaveRoom(gameObject, ToGame);
        } else {
            ToGame();
        }
    }

    public void ToGame() {
        Jalvanor.Thylacine.Commons.Managers.AudioManager.Instance.StopAudio();
        AppManager.Singleton.LoadPreviousScene();
    }

	/// <summary>
	/// Starts the animation.
	/// </summary>
	public void StartAnimation() {
		StartCoroutine(DoAnimation()); 
	}
	
	IEnumerator DoAnimation() {
		while(true) {
			_interval = UnityEngine.Random.Range(2.0f,6.0f);
			yield return new WaitForSeconds(_interval);
            // The animator is looked up each cycle; a scale punch stands in when there is none.
            tk2dSpriteAnimator animator = GetComponentInChildren<tk2dSpriteAnimator>();
            if (animator) {
                animator.Play();
            } else {
                iTween.PunchScale(gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 2.0f));
            }
		}
	}
}
