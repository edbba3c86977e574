/*
 * Checks LPSGameManager's turn, room and pet rules without loading a scene. Each test calls
 * NewGame, which resets the shared test world and seeds Unity's random generator with the test's
 * own number, so the random picks repeat from run to run. NewGame then registers one pet per PET
 * value and one room per entry of PetRooms.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's rules that need no scene: LPSGameManager with pets and rooms.</summary>
public class GameManagerTests
{
    static readonly PET[] AllPets = (PET[])Enum.GetValues(typeof(PET));
    static readonly ROOM[] PetRooms = { ROOM.PET_SHOP, ROOM.DAY_CAMP, ROOM.DAY_SPA, ROOM.BEDROOM, ROOM.ROOF };

    static LPSGameManager NewGame(int seed)
    {
        TestWorld.Reset();
        UnityEngine.Random.seed = seed;
        LPSGameManager game = LPSGameManager.Singleton;
        foreach (PET type in AllPets)
        {
            LPSPet pet = new GameObject(type.ToString()).AddComponent<LPSPet>();
            pet._petType = type;
            game.AddPet(pet);
        }
        foreach (ROOM type in PetRooms)
        {
            LPSRoom room = new GameObject(type.ToString()).AddComponent<LPSRoom>();
            room._roomType = type;
            game.AddRoom(room);
        }
        return game;
    }

    [Fact]
    public void PlayersTakeTurnsInNumberOrderAndReset()
    {
        LPSGameManager game = NewGame(1);
        game.AddPlayer(0, "Avatar_1");
        game.AddPlayer(1, "Avatar_2");
        // A second add for player number 1 is expected to replace its avatar rather than add a
        // player, so the count stays 2 and slot 1 holds Avatar_3.
        game.AddPlayer(1, "Avatar_3");

        Assert.Equal(2, game.PlayerCount);
        Assert.Equal("Avatar_3", game.AvatarForPlayer(1));
        // Each read of NextPlayer advances the turn, so three reads give 0, 1, 0, wrapping over
        // the two players. CurrentTurn reads 2 after the three, and CurrentPlayerAvatar, read
        // between them, names player 0's avatar.
        Assert.Equal(0, game.NextPlayer);
        Assert.Equal("Avatar_1", game.CurrentPlayerAvatar);
        Assert.Equal(1, game.NextPlayer);
        Assert.Equal(0, game.NextPlayer);
        Assert.Equal(2, game.CurrentTurn);

        game.ResetPlayers();
        Assert.Equal(-1, game.CurrentPlayer);
        Assert.Equal(-1, game.CurrentTurn);
        Assert.Equal(-1, game.NextPlayer);
        Assert.Equal(string.Empty, game.AvatarForPlayer(0));
    }

    [Fact]
    public void DistributeRoomsSwitchesOffOneRandomRoomAndTheBagsRoom()
    {
        LPSGameManager game = NewGame(2);
        bool[] seenOff = new bool[PetRooms.Length];
        // Forty rounds give each of the five rooms many chances to be the random one; with seed 2
        // the final check expects every room to have been switched off at least once.
        for (int round = 0; round < 40; round++)
        {
            game.DistributeRooms();
            Assert.Single(game.Rooms, r => !r.Active);
            seenOff[game.Rooms.FindIndex(r => !r.Active)] = true;

            // The bag's room is switched off on top of the random one, and the field is expected
            // to go back to -1 so the next round disables only one room again.
            game._extraRoomToDisable = 2;
            game.DistributeRooms();
            Assert.False(game.Rooms[2].Active);
            Assert.Equal(2, game.Rooms.Count(r => !r.Active));
            Assert.Equal(-1, game._extraRoomToDisable);
        }
        Assert.All(seenOff, Assert.True);
    }

    [Fact]
    public void DistributePetsFillsEveryRoomAndLeavesTheDynamicPetsOut()
    {
        LPSGameManager game = NewGame(3);
        game.DistributePets();

        Assert.NotEqual(game.DynamicPet1, game.DynamicPet2);
        Assert.All(game.Rooms, r => Assert.True(r.StaticPetCount >= 1));
        Assert.DoesNotContain(game.Rooms.SelectMany(r => r.Pets), p => p._petType == game.DynamicPet1 || p._petType == game.DynamicPet2);
        // Every pet except the two dynamic ones ends up in a room, each room holds at least one,
        // and each pet's Room points back at the room that lists it.
        Assert.Equal(AllPets.Length - 2, game.Rooms.Sum(r => r.Pets.Count));
        Assert.All(game.Rooms, r => Assert.All(r.Pets, p => Assert.Same(r, p.Room)));
    }

    [Fact]
    public void MoveDynamicPetsAlternatesIntoTheCurrentRoomWhileItHasRoom()
    {
        LPSGameManager game = NewGame(4);
        game.DistributePets();
        game._currentRoomType = ROOM.DAY_SPA;
        LPSRoom spa = game.GetRoomByType(ROOM.DAY_SPA);
        // With seed 4 the spa holds a single static pet, which leaves it space for a dynamic one.
        Assert.Equal(1, spa.StaticPetCount);

        game.MoveDynamicPets("scene_LPS_day_spa");
        Assert.Contains(spa.Pets, p => p._petType == game.DynamicPet2);

        // The second call swaps the dynamic pets: DynamicPet1 comes in and DynamicPet2 leaves
        // every room.
        game.MoveDynamicPets("scene_LPS_day_spa");
        Assert.Contains(spa.Pets, p => p._petType == game.DynamicPet1);
        Assert.DoesNotContain(game.Rooms.SelectMany(r => r.Pets), p => p._petType == game.DynamicPet2);

        // A second static pet fills the room: the dynamic pets leave and none comes in.
        LPSPet other = game.Rooms.First(r => r != spa).Pets.First();
        game.MovePet(other, spa);
        game.MoveDynamicPets("scene_LPS_day_spa");
        Assert.DoesNotContain(game.Rooms.SelectMany(r => r.Pets), p => p._petType == game.DynamicPet1 || p._petType == game.DynamicPet2);
    }

    [Fact]
    public void MovePetKeepsAPetInOneRoom()
    {
        LPSGameManager game = NewGame(5);
        LPSPet pet = game.Pets[0];
        game.MovePet(pet, game.Rooms[0]);
        // The second move must take the pet out of the first room, not list it in both.
        game.MovePet(pet, game.Rooms[3]);

        Assert.Same(game.Rooms[3], pet.Room);
        Assert.DoesNotContain(pet, game.Rooms[0].Pets);
        Assert.Single(game.Rooms, r => r.Pets.Contains(pet));
    }
}
