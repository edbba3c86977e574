using UnityEngine;

public class LPSPet : MonoBehaviour {
	public PET _petType;

    private LPSRoom _currentRoom;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Set by LPSRoom.AddPet; null until the pet is first placed.
    /// </summary>
    public LPSRoom Room {
        get { return _currentRoom; }
        set { _currentRoom = value; }
    }
}
