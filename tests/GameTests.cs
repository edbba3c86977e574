/*
 * Plays the whole game through the host's scenes, taps and timed waits. It covers start-up and the
 * first-run screen, the start menu, the character screen with its x-ray and fly-through, and the
 * map's turns and lights. It also covers the rooms with their pets and items, the milkshake route,
 * the shake scene and scene history. Results are read from LPSGameManager.Singleton,
 * Application.loadedLevelName, the playing audio sources and named objects. Wait lengths bracket
 * each timed step: a wait just short of a step checks it hasn't happened yet, and the next checks
 * that it has.
 */
using System.Linq;
using Jalvanor.Thylacine.Commons.Managers;
using Play;
using UnityEngine;
using Xunit;

/// <summary>The game's jobs, played through the host's scenes and taps.</summary>
public class GameTests
{
    /// <summary>
    /// Names of the clips now playing, in the order AudioSource.Playing lists them, so tests can
    /// compare whole lists.
    /// </summary>
    static string[] PlayingSounds() { return AudioSource.Playing.Select(s => s.clip.name).ToArray(); }

    /// <summary>Makes the room's first item other than the milkshake the given one and taps it.</summary>
    static void TapItemAs(ITEM item)
    {
        // The milkshake is skipped because tapping it starts the walk to the food shop instead of
        // opening a popup.
        LPSItem found = Object.FindObjectsOfType<LPSItem>().First(i => i._item != ITEM.MILKSHAKE);
        found._item = item;
        Host.Tap(found.name);
    }

    [Fact]
    public void StartRegistersPetsAndRoomsAndOpensTheStartMenu()
    {
        TestWorld.StartGame();

        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);
        Assert.Equal(7, LPSGameManager.Singleton.Pets.Count);
        Assert.Equal(5, LPSGameManager.Singleton.Rooms.Count);
        Assert.NotNull(GameObject.Find("_inits"));
        Assert.NotNull(InfoSingleton.Instance);
        Assert.Equal("UA-00000000-0", EasyAnalytics.Instance.TrackingId);
    }

    [Fact]
    public void StartMenuResetsTheGameAndLeadsToTheCharacterScreen()
    {
        TestWorld.StartGame();
        // A player added before the start menu loads must be gone afterwards, since the menu
        // resets the game.
        LPSGameManager.Singleton.AddPlayer(0, "Avatar_1");
        AppManager.Singleton.LoadScene("scene_LPS_start_menu");
        Host.Wait(0.2f);

        Assert.Equal(0, LPSGameManager.Singleton.PlayerCount);
        Assert.Equal(new[] { "lps_openingtitles" }, PlayingSounds());
        Assert.True(Host.Tap("PlayButton"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);
        // The button's own tap sound is filtered out; the title music is expected to keep playing
        // into the character screen.
        Assert.Equal(new[] { "lps_openingtitles" }, PlayingSounds().Where(s => s != "OVERALL - button tap"));
    }

    [Fact]
    public void FirstRunScreenIsShownOnceAndLeadsToTheGame()
    {
        TestWorld.StartGame();
        Assert.NotNull(GameObject.Find("FirstRunScreen"));
        // The first start shows the screen and stores the flag as 1; after coming back from the
        // character screen the screen is no longer there.
        Assert.Equal(1, PlayerPrefs.GetInt("HasShownFirstRunScreen"));

        Assert.True(Host.Tap("FirstRunPlay"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);
        Host.Tap("BackButton");
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);
        Assert.Null(GameObject.Find("FirstRunScreen"));
    }

    [Fact]
    public void FirstRunGuideOpensTheInfoScreenSwapped()
    {
        TestWorld.StartGame();
        Assert.True(Host.Tap("FirstRunGuide"));
        Host.Wait(0.2f);
        Assert.Equal("Scene_INST", Application.loadedLevelName);
        // Opened from the guide, the info screen's first item container is Panel2, which is what
        // the test name calls swapped.
        Assert.Same(GameObject.Find("Panel2"), TestWorld.Get<InstControl>("InstControl")._itemContainers[0]);
    }

    [Fact]
    public void InfoFromTheMapComesBackToTheSameTurn()
    {
        TestWorld.StartTwoPlayerGame();
        Host.Wait(4f);
        // Room switches are recorded before the info screen, so the return can be checked to keep
        // the same rooms on and the turn with player 0.
        bool[] active = LPSGameManager.Singleton.Rooms.Select(r => r.Active).ToArray();
        Assert.True(Host.Tap("InfoButton"));
        Host.Wait(0.2f);
        Assert.Equal("Scene_INST", Application.loadedLevelName);
        Assert.True(Host.Tap("BackButton"));
        Host.Wait(0.2f);

        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        Assert.Equal(0, LPSGameManager.Singleton.CurrentPlayer);
        Assert.Equal(active, LPSGameManager.Singleton.Rooms.Select(r => r.Active));
        Assert.All(Object.FindObjectsOfType<LPSLightsView>(), l => Assert.Equal(LPSGameManager.Singleton.GetRoomByType(l._roomType).Active, l.Active));

        Assert.True(Host.Tap("HomeButton"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);
    }

    [Fact]
    public void CharacterScreenUnlocksSlotsInOrderAndStartsAfterTheXRay()
    {
        TestWorld.StartGame();
        Host.Tap("PlayButton");
        Host.Wait(0.5f);
        // Slots unlock in order: Player2 refuses a tap until Player1 has a pick, Start refuses
        // with one player, and a taken avatar refuses a second pick.
        Assert.False(Host.Tap("Player2"));
        TestWorld.Pick("Player1", "Avatar3");
        Assert.False(Host.Tap("StartButton"));
        Assert.False(Host.Tap("Avatar3"));
        TestWorld.Pick("Player2", "Avatar1");
        Assert.Equal("Avatar_3", LPSGameManager.Singleton.AvatarForPlayer(0));
        Assert.Equal("Avatar_1", LPSGameManager.Singleton.AvatarForPlayer(1));

        Assert.True(Host.Tap("StartButton"));
        // The popup with msg_cards is up by 1.6 s. After its button, the x-ray keeps the character
        // screen for at least 14 s, and the map loads within 1.5 s more.
        Host.Wait(1.6f);
        Assert.Equal("msg_cards", TestWorld.Get<LPSPopup>("Popup")._message.Key);
        Assert.True(Host.Tap("PopupButton"));
        Host.Wait(14f);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);
        Host.Wait(1.5f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        Assert.All(LPSGameManager.Singleton.Rooms, r => Assert.True(r.StaticPetCount >= 1));
    }

    [Fact]
    public void CharacterScreenFlyThroughFollowsTheCameraPath()
    {
        TestWorld.StartGame();
        TestWorld.PickTwoPlayersAndStart();
        Assert.True(Host.Tap("FlyThroughButton"));
        Host.Wait(0.6f);
        // At 0.6 + 3.1 = 3.7 s the camera's x must match Path2's to two decimal places, and the
        // map must be loaded 4.3 s later, at 8.0 s.
        Host.Wait(1.1f + 2f);
        Assert.Equal(GameObject.Find("Path2").transform.position.x, Camera.main.transform.position.x, 2);
        Host.Wait(3.2f + 1.1f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void MapGivesTheNextPlayerTheTurnAndLightsTheActiveRooms()
    {
        TestWorld.StartTwoPlayerGame();
        LPSGameManager game = LPSGameManager.Singleton;
        Assert.Equal("Avatar_1", TestWorld.Get<tk2dSprite>("Avatar").CurrentSprite.name);
        Assert.Equal("Player 1", TestWorld.Get<tk2dTextMesh>("PlayerName").text);
        Assert.Single(game.Rooms, r => !r.Active);

        // During the blinking a lit room can't be entered, and afterwards an unlit one can't.
        LPSRoom lit = game.Rooms.First(r => r.Active), unlit = game.Rooms.First(r => !r.Active);
        Host.Tap(TestWorld.RoomButton(lit._roomType));
        Host.Wait(4f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        foreach (LPSLightsView light in Object.FindObjectsOfType<LPSLightsView>())
        {
            Assert.Equal(game.GetRoomByType(light._roomType).Active, light.Active);
        }
        Host.Tap(TestWorld.RoomButton(unlit._roomType));
        Host.Wait(1.5f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);

        // Entering starts a camera zoom within 0.3 s. By 1.5 s the current room is set,
        // DynamicPet2 has moved in and the room's scene has replaced the map.
        Assert.True(Host.Tap(TestWorld.RoomButton(lit._roomType)));
        Host.Wait(0.3f);
        Assert.True(Camera.main.GetComponent<tk2dCamera>().ZoomFactor > 1f);
        Host.Wait(1.2f);
        Assert.Equal(lit._roomType, game._currentRoomType);
        Assert.Contains(lit.Pets, p => p._petType == game.DynamicPet2);
        Assert.Equal(Scenes.PetRooms.Length, game.Rooms.Count);
        Assert.NotEqual("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void RoomShowsItsPetsAndATappedPetRunsToAnotherRoom()
    {
        TestWorld.StartTwoPlayerGame();
        ROOM type = TestWorld.EnterLitRoom();
        LPSRoom room = LPSGameManager.Singleton.GetRoomByType(type);
        LPSPetView[] shown = Object.FindObjectsOfType<LPSPetView>();
        // Both sides are sorted by type, so the comparison ignores the order in which the views
        // are found.
        Assert.Equal(room.Pets.Select(p => p._petType).OrderBy(p => p), shown.Select(v => v._petType).OrderBy(p => p));

        LPSPet pet = shown[0].Pet;
        Assert.True(Host.Tap(shown[0].name));
        // The pet leaves the room on the tap itself, before any wait, while the items stop taking
        // taps and the running pet is shown.
        Assert.NotSame(room, pet.Room);
        Assert.All(Object.FindObjectsOfType<LPSItem>(), i => Assert.False(i.collider.enabled));
        Assert.True(GameObject.Find("RunningPet").activeSelf);
        Host.Wait(1.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void RoomItemsShowTheirPopupsAndTheirEffects()
    {
        TestWorld.StartTwoPlayerGame();
        // The spa is switched on both before and after the four-second wait, so it can be entered
        // whatever the map does during the wait.
        LPSGameManager.Singleton.GetRoomByType(ROOM.DAY_SPA).Active = true;
        Host.Wait(4f);
        LPSGameManager.Singleton.GetRoomByType(ROOM.DAY_SPA).Active = true;
        Assert.True(Host.Tap("DaySpa"));
        Host.Wait(1.5f);
        Assert.Equal("scene_LPS_day_spa", Application.loadedLevelName);

        Assert.True(Host.Tap("Lantern"));
        Assert.Contains("lps_suspense2", PlayingSounds());
        Host.Wait(0.5f);
        // At 0.5 s the eyes are showing but the popup's visuals are still hidden; the lantern
        // title appears by 2.1 s.
        Assert.All(Object.FindObjectsOfType<BlinkingEyes>(), e => Assert.True(e.renderer.enabled));
        Assert.False(GameObject.Find("Popup").transform.Find("Visuals").gameObject.activeSelf);
        Host.Wait(1.6f);
        Assert.Equal("ttl_lantern", TestWorld.Get<LPSPopup>("Popup")._title.Key);

        Host.Wait(1.6f);
        Assert.True(Host.Tap("PopupButton"));
        // After the button the room holds for at least 0.9 s, and the map is back by 1.1 s.
        Host.Wait(0.9f);
        Assert.Equal("scene_LPS_day_spa", Application.loadedLevelName);
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void ClockGivesTheSamePlayerAnotherTurnAndTheBagKeepsTheRoomOff()
    {
        TestWorld.StartTwoPlayerGame();
        ROOM type = TestWorld.EnterLitRoom();
        TapItemAs(ITEM.CLOCK);
        Host.Wait(1.6f);
        Host.Tap("PopupButton");
        Host.Wait(1.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        // The clock keeps the turn with player 0 and leaves the room on; the bag then passes the
        // turn to player 1 and keeps its room off.
        Assert.Equal(0, LPSGameManager.Singleton.CurrentPlayer);
        Assert.Equal("Player 1", TestWorld.Get<tk2dTextMesh>("PlayerName").text);
        Assert.True(LPSGameManager.Singleton.GetRoomByType(type).Active);

        TestWorld.EnterLitRoom();
        ROOM bagRoom = LPSGameManager.Singleton._currentRoomType;
        TapItemAs(ITEM.BAG);
        Host.Wait(1.6f);
        Host.Tap("PopupButton");
        Host.Wait(1.2f);
        Assert.Equal(1, LPSGameManager.Singleton.CurrentPlayer);
        Assert.False(LPSGameManager.Singleton.GetRoomByType(bagRoom).Active);
    }

    [Fact]
    public void InfoFromARoomStillPassesTheTurnBackOnTheMap()
    {
        TestWorld.StartTwoPlayerGame();
        TestWorld.EnterLitRoom();
        Assert.True(Host.Tap("InfoButton"));
        Host.Wait(0.2f);
        Assert.True(Host.Tap("BackButton"));
        Host.Wait(0.2f);
        // Tapping a pet after the info screen still ends the turn, handing it to player 1.
        Host.Tap(Object.FindObjectsOfType<LPSPetView>()[0].name);
        Host.Wait(1.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        Assert.Equal(1, LPSGameManager.Singleton.CurrentPlayer);
    }

    [Fact]
    public void LeavingFromARoomAfterTheClockStartsTheNextGameWithPlayerOne()
    {
        TestWorld.StartTwoPlayerGame();
        TestWorld.EnterLitRoom();
        TapItemAs(ITEM.CLOCK);
        Assert.True(Host.Tap("BackButton"));
        Host.Answer("Yes");
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);

        // The clock's extra turn must not carry over: the new game opens with Player 1.
        TestWorld.NewTwoPlayerGame();
        Assert.Equal("Player 1", TestWorld.Get<tk2dTextMesh>("PlayerName").text);
    }

    [Fact]
    public void MilkshakeRouteWalksToTheFoodShopAndOnToTheShakeScene()
    {
        TestWorld.StartTwoPlayerGame();
        TestWorld.EnterLitRoom();
        Assert.True(Host.Tap("Milkshake"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
        // The walk runs on the map with the info button disabled and lights footprints one by one:
        // at 1.2 s the first shows and the fifth doesn't.
        Assert.False(GameObject.Find("InfoButton").GetComponent<tk2dUIItem>().enabled);
        Host.Wait(1f);
        Assert.True(GameObject.Find("Footprint1").renderer.enabled);
        Assert.False(GameObject.Find("Footprint5").renderer.enabled);
        Host.Wait(1.1f);
        // The food shop loads by 2.3 s with the door sound, then the shake scene by 4.4 s, and the
        // milkshake flag is cleared on arrival.
        Assert.Equal("scene_LPS_food_shop", Application.loadedLevelName);
        Assert.Contains("lps_shopdooropen", PlayingSounds());
        Host.Wait(2.1f);
        Assert.Equal("scene_LPS_shake", Application.loadedLevelName);
        Assert.False(LPSGameManager.Singleton._toMilkshake);
    }

    [Fact]
    public void FoodShopWithoutTheMilkshakeReturnsToTheMap()
    {
        TestWorld.StartTwoPlayerGame();
        AppManager.Singleton.LoadScene("scene_LPS_food_shop");
        // Entered without the milkshake flag, the food shop stays at least 1.4 s and returns to
        // the map by 1.6 s.
        Host.Wait(1.4f);
        Assert.Equal("scene_LPS_food_shop", Application.loadedLevelName);
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void ShakeSceneStopsTheMusicTurnsTheSpiralAndMovesAShakePet()
    {
        TestWorld.StartGame();
        AppManager.Singleton.LoadScene("scene_LPS_shake");
        Host.Wait(0.2f);
        Assert.Empty(PlayingSounds());
        float before = GameObject.Find("Spiral").transform.localEulerAngles.z;
        Host.Wait(1f);
        // The spiral turns clockwise 90 degrees a second. Mathf.Repeat folds the difference into 0
        // to 360, so a start of 10 and an end of 280 give Repeat(-270, 360) = 90.
        Assert.Equal(90f, Mathf.Repeat(before - GameObject.Find("Spiral").transform.localEulerAngles.z, 360f), 0);

        LPSShakePet pet = TestWorld.Get<LPSShakePet>("ShakePet1");
        GameObject target = GameObject.Find("ShakeTarget2");
        pet.Target = target;
        Host.Wait(0.5f);
        // The pet is still moving at 0.5 s and sits on the target, to three decimal places, by
        // 1.05 s.
        Assert.NotEqual(target.transform.position.x, pet.transform.position.x, 3);
        Host.Wait(0.55f);
        Assert.Equal(target.transform.position.x, pet.transform.position.x, 3);
        Assert.Equal(target.transform.position.y, pet.transform.position.y, 3);
    }

    [Fact]
    public void BackStepsThroughTheSceneHistory()
    {
        TestWorld.StartGame();
        Host.Tap("QuickStartMissing");
        AppManager.Singleton.LoadScene("scene_LPS_characterSelect");
        Host.Wait(0.2f);
        AppManager.Singleton.LoadScene("scene_LPS_shake");
        Host.Wait(0.2f);
        // Back from the shake scene steps one entry back in the history, to the character screen.
        Assert.True(Host.Tap("BackButton"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);

        AppManager.Singleton.ResetSceneHistory("scene_LPS_shake");
        AppManager.Singleton.LoadScene("scene_LPS_shake");
        Host.Wait(0.2f);
        // With the history reset to the shake scene alone after it loads, Back has nowhere earlier
        // to go and the scene stays.
        AppManager.Singleton.ResetSceneHistory("scene_LPS_shake");
        Host.Tap("BackButton");
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_shake", Application.loadedLevelName);
    }
}
