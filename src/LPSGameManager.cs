/*
 * Keeps shared game state in a lazily created singleton: registered pets and rooms, numbered
 * players with avatars, turn and player counters, and flags that item clicks set. DistributeRooms
 * deactivates one random room plus any room a bag marked, while DistributePets picks two distinct
 * dynamic pets, gives every room one static pet and scatters the rest at random. MoveDynamicPets
 * then pulls both dynamic pets out of all rooms and puts one of them, alternating, into the
 * current room when it has fewer than two static pets. Pets and rooms must be added before
 * distribution, and DistributePets must run before anything reads the dynamic pet indexes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// LSP game manager.
/// </summary>
public class LPSGameManager {
    private List<LPSPet> _pets = new List<LPSPet>();
    private List<LPSRoom> _rooms = new List<LPSRoom>();
    /// <summary>
    /// Flags that item clicks set: the milkshake sets _toMilkshake, the clock sets _extraTurn and
    /// _blockClock.
    /// </summary>
    public bool _toMilkshake = false;
    public bool _extraTurn = false;
    public bool _blockClock = false;
    public bool _toInfoScreen = false;

    private Dictionary<int, string> _players = new Dictionary<int, string>();
    /// <summary>
    /// Both start at -1 so the first NextPlayer read gives player 0 and turn 0.
    /// </summary>
    private int _currentTurn = -1;
    private int _currentPlayer = -1;

    /// <summary>
    /// Room index a bag click marks to stay inactive at the next DistributeRooms; -1 means none,
    /// and DistributeRooms resets it.
    /// </summary>
    public int _extraRoomToDisable = -1;
    public List<ITEM> _savedItems = new List<ITEM>();

    /// <summary>
    /// Indexes into _pets of the two moving pets, valid only after DistributePets; _lastDynamicPet
    /// holds whichever of them was placed last, so MoveDynamicPets can alternate.
    /// </summary>
    private int _dynamicPet1 = -1;
    private int _dynamicPet2 = -1;
    private int _lastDynamicPet = -1;

    [HideInInspector]
    public ROOM _currentRoomType = ROOM.ROOF;

    [HideInInspector]
    public ITEM _lastClickedItem = ITEM.ITEM7;

    private LPSGameManager() { }

    private static LPSGameManager _singleton = null;
    public static LPSGameManager Singleton {
        get {
            if (_singleton == null) {
                _singleton = new LPSGameManager();
            }
            return _singleton;
        }
    }

    public void AddPet(LPSPet pet) {
       _pets.Add(pet);
    }

    public void AddRoom(LPSRoom room) {
        _rooms.Add(room);
    }

    /// <summary>
    /// Re-adding an existing number overwrites its avatar, where Dictionary.Add alone would throw.
    /// </summary>
    public void AddPlayer(int nr, string avatarName) {
        if (_players.ContainsKey(nr)) {
            ChangePlayer(nr, avatarName);
        } else {
            _players.Add(nr, avatarName);
        }
    }

    public void ChangePlayer(int nr, string avatarName) {
        _players[nr] = avatarName;
    }

    public bool PlayerExists(int key) {
        return _players.ContainsKey(key);
    }

    public string AvatarForPlayer(int key) {
        if (_players.ContainsKey(key)) {
            return _players[key];
        }
        return String.Empty;
    }

    public int CurrentPlayer {
        get {
            return _currentPlayer;
        }
    }

    /// <summary>
    /// Reading this advances state: the index wraps by the player count and the turn counter grows,
    /// e.g. with 3 players current 2 becomes 0. Player numbers are thus expected to run 0 to
    /// count-1. With no players it returns -1 and changes nothing.
    /// </summary>
    public int NextPlayer {
        get {
            if (_players.Count <= 0) {
                return -1;
            }

            _currentPlayer = (_currentPlayer + 1) % _players.Count;
            NextTurn();
            return _currentPlayer;
        }
    }

    public string CurrentPlayerAvatar {
        get {
            string result;
            // TryGetValue leaves result null when the current player has no entry, e.g. -1 before
            // the first NextPlayer.
            _players.TryGetValue(_currentPlayer, out result);
            return result;
        }
    }

    public void ResetPlayers() {
        _players.Clear();
        _currentPlayer = -1;
        _currentTurn = -1;
    }

    /// <summary>
    /// The loop does not break, so if several rooms share the type the last one wins; -1 when none
    /// matches.
    /// </summary>
    public int CurrentRoomIndex {
        get {
            int result = -1;
            for (int i = 0; i < _rooms.Count; i++) {
                if (_rooms[i]._roomType == _currentRoomType) {
                    result = i;
                }
            }
            return result;
        }
    }

    public LPSRoom GetRoomByType(ROOM roomType) {
        foreach (LPSRoom r in _rooms) {
            if (r._roomType == roomType) {
                return r;
            }
        }
        return null;
    }

    /// <summary>
    /// Draws a random index until it differs from the bag-marked room, then deactivates both; e.g.
    /// 5 rooms, marked 2, drawn 4 leaves rooms 0, 1 and 3 active.
    /// </summary>
    public void DistributeRooms() {
        int disabledRoom = -2;
        do {
            disabledRoom = UnityEngine.Random.Range(0, _rooms.Count);
        } while (disabledRoom == _extraRoomToDisable);

        for (int i = 0; i < _rooms.Count; i++) {
            _rooms[i].Active = (i != disabledRoom && i != _extraRoomToDisable);
        }
        _extraRoomToDisable = -1;
    }

    public void DistributePets() {
        _rooms.Shuffle();
        _pets.Shuffle();

        if (_pets.Count <= 0) {
            return;
        }

        // Choose dynamic pets
        _dynamicPet1 = UnityEngine.Random.Range(0, _pets.Count);
        // Redraws until the second index differs from the first, so the two dynamic pets are
        // distinct.
        do {
            _dynamicPet2 = UnityEngine.Random.Range(0, _pets.Count);
        } while (_dynamicPet1 == _dynamicPet2);
        Debug.Log ("Dynamic pets are " + _pets[_dynamicPet1]._petType + " and " + _pets[_dynamicPet2]._petType);

        // Fill a stack with all the others
        Stack<int> staticPetIndices = new Stack<int>();
        // The two dynamic indexes are left out; the stack then pops static pets in descending
        // index order.
        for (int i = 0; i < _pets.Count; i++) {
            if (i == _dynamicPet1 || i == _dynamicPet2) {
                continue;
            }
            staticPetIndices.Push(i);
        }

        // First go through all the rooms, which guarantees one pet for each room
        for (int j = 0; j < _rooms.Count; j++) {
            // One pop per room, so there must be at least as many static pets as rooms.
            MovePet(_pets[staticPetIndices.Pop()], _rooms[j]);
        }

        // Now assign them randomly to the rooms
        while (staticPetIndices.Count > 0) {
            // Leftover static pets go to uniformly random rooms, so one room may hold several.
            MovePet(_pets[staticPetIndices.Pop()], _rooms[UnityEngine.Random.Range(0, _rooms.Count)]);
        }
    }

    public void MoveDynamicPets(string scene) {
        for (int i = 0; i < _rooms.Count; i++) {
            // Removes both dynamic pets from the room lists directly, leaving their Room reference
            // set; MovePet below then finds nothing to remove and re-adds the chosen one.
            if (_rooms[i].Pets.Contains(_pets[_dynamicPet1])) {
                _rooms[i].Pets.Remove(_pets[_dynamicPet1]);
            }
            if (_rooms[i].Pets.Contains(_pets[_dynamicPet2])) {
                _rooms[i].Pets.Remove(_pets[_dynamicPet2]);
            }
        }

        // Check whether there's a free space in our current room, otherwise do nothing
        if (_rooms[CurrentRoomIndex].StaticPetCount < 2) {
            // Alternates between the two: if pet 2 was placed last, pet 1 goes in, otherwise pet
            // 2, so with _lastDynamicPet at -1 the first call places pet 2.
            if (_lastDynamicPet == _dynamicPet2) {
                Debug.Log("add " + _pets[_dynamicPet1].name + " to " + _rooms[CurrentRoomIndex]);
                MovePet(_pets[_dynamicPet1], Singleton.Rooms[CurrentRoomIndex]);
                _lastDynamicPet = _dynamicPet1;
            } else {
                Debug.Log("add " + _pets[_dynamicPet2].name + " to " + _rooms[CurrentRoomIndex]);
                MovePet(_pets[_dynamicPet2], Singleton.Rooms[CurrentRoomIndex]);
                _lastDynamicPet = _dynamicPet2;
            }
        }
    }

    /// <summary>
    /// Prefers the first room with no pets at all, otherwise a random room with at most one static
    /// pet.
    /// </summary>
    private void PlaceDynamicPet(int index) {
        // See whether an empty room is available
        int emptyRoomIndex = -1;
        for (int i = 0; i < Rooms.Count; i++) {
            if (Rooms[i].Pets.Count == 0) {
                emptyRoomIndex = i;
                break;
            }
        }
        // No empty rooms available?
        if (emptyRoomIndex < 0) {
            do {
                emptyRoomIndex = new System.Random().Next(0, Rooms.Count);
            } while (Singleton.Rooms[emptyRoomIndex].StaticPetCount > 1);
        }
        // Move the pet; yay!
        MovePet(_pets[index], Singleton.Rooms[emptyRoomIndex]);
    }

    /// <summary>
    /// Detaches the pet from its recorded room first so it sits in one room's list; AddPet also
    /// updates pet.Room.
    /// </summary>
    public void MovePet(LPSPet pet, LPSRoom toRoom) {
        if (pet.Room != null) {
            pet.Room.RemovePet(pet);
        }
        toRoom.AddPet(pet);
    }

    public void NextTurn() {
        _currentTurn++;
    }

    public int PlayerCount {
        get {
            return _players.Count;
        }
    }

    public List<LPSPet> Pets {
        get {
            return _pets;
        }
    }
    public List<LPSRoom> Rooms {
        get {
            return _rooms;
        }
    }

    /// <summary>
    /// Both read _pets by the stored index, so they fail before DistributePets has set it from -1.
    /// </summary>
    public PET DynamicPet1 {
        get {
            return _pets[_dynamicPet1]._petType;
        }
    }

    public PET DynamicPet2 {
        get {
            return _pets[_dynamicPet2]._petType;
        }
    }

    public int CurrentTurn {
        get {
            return _currentTurn;
        }
    }

    /// <summary>
    /// Turns off the colliders of every active pet view and item in the scene, so after one click
    /// nothing else can be clicked.
    /// </summary>
    public static void DisableClickables() {
        LPSPetView[] pets = UnityEngine.Object.FindObjectsOfType<LPSPetView>();
        foreach (LPSPetView p in pets) {
            p.gameObject.collider.enabled = false;
        }
        LPSItem[] items = UnityEngine.Object.FindObjectsOfType<LPSItem>();
        foreach (LPSItem i in items) {
            i.gameObject.collider.enabled = false;
        }
    }
}
