/*
 * Model room holding its pets and an active flag; AddPet also records the room on the pet, so both
 * sides stay linked.
 */
using UnityEngine;
using System.Collections.Generic;

public class LPSRoom : MonoBehaviour {
    public ROOM _roomType;

    private List<LPSPet> _pets = new List<LPSPet>();
	private bool _active = true;

    public void AddPet(LPSPet pet) {
        pet.Room = this;
        _pets.Add(pet);
    }

    public void RemovePet(LPSPet pet) {
        _pets.Remove(pet);
    }

    public List<LPSPet> Pets {
        get {
            return _pets;
        }
    }

	public bool Active {
		get {
			return _active;
		}
		set {
			_active = value;
		}
	}

    public int StaticPetCount {
        get {
            int result = 0;
            foreach (LPSPet pet in _pets) {
                // Matches by pet type against the manager's two dynamic pets, so it can only run
                // after DistributePets.
                if (pet._petType != LPSGameManager.Singleton.DynamicPet1 && pet._petType != LPSGameManager.Singleton.DynamicPet2) {
                    result++;
                }
            }
            return result;
        }
    }
}
