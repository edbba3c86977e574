/*
 * Plays the game through Host taps and waits to check the rules its flow rests on. These are when
 * the item popup accepts a close, how re-picking a slot frees the old avatar and how picks survive
 * leaving the character screen, and that an empty camera path still reaches the map. It also
 * checks that DisableClickables stops pet and item taps, and what the back alert's answers do.
 */
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

/// <summary>The rules the game's jobs rest on: the popup's guard, re-picks, an empty fly-through path, taps off, the alert.</summary>
public class GameRuleTests
{
    [Fact]
    public void PopupClosesOnlyOnceItHasGrownIn()
    {
        TestWorld.StartTwoPlayerGame();
        TestWorld.EnterLitRoom();
        string room = Application.loadedLevelName;
        LPSItem item = Object.FindObjectsOfType<LPSItem>().First(i => i._item != ITEM.MILKSHAKE);
        item._item = ITEM.GIFT;
        Host.Tap(item.name);
        Host.Wait(1f);
        // The popup has been open one second here; the host accepts the tap, yet the room stays
        // loaded, and only the tap a second later returns to the map.
        Assert.True(Host.Tap("PopupClose"));
        Host.Wait(1f);
        Assert.Equal(room, Application.loadedLevelName);

        Assert.True(Host.Tap("PopupClose"));
        Host.Wait(0.1f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void RePickingASlotFreesItsOldAvatarAndPicksComeBack()
    {
        TestWorld.StartGame();
        Host.Tap("PlayButton");
        Host.Wait(0.5f);
        // Re-picking slot Player1 frees Avatar1, whose tint goes back to white and whose collider
        // is on again, while Avatar2 becomes the taken one.
        TestWorld.Pick("Player1", "Avatar1");
        TestWorld.Pick("Player1", "Avatar2");

        Assert.Equal(1, LPSGameManager.Singleton.PlayerCount);
        Assert.Equal("Avatar_2", LPSGameManager.Singleton.AvatarForPlayer(0));
        Assert.Equal(Color.white, GameObject.Find("Avatar1").transform.Find("character").GetComponent<tk2dSprite>().color);
        Assert.True(GameObject.Find("Avatar1").collider.enabled);
        Assert.False(GameObject.Find("Avatar2").collider.enabled);
        Assert.Equal("Avatar_2", GameObject.Find("Player1").transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name);

        // Leaving and coming back restores the picks.
        TestWorld.Pick("Player2", "Avatar4");
        // Going to the shake scene and back with LoadPreviousScene must restore both slots'
        // sprites, keep their avatars untappable and let Start through with two players picked.
        AppManager.Singleton.LoadScene("scene_LPS_shake");
        Host.Wait(0.2f);
        AppManager.Singleton.LoadPreviousScene();
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);
        Assert.Equal("Avatar_4", GameObject.Find("Player2").transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.False(GameObject.Find("Avatar2").collider.enabled);
        Assert.False(GameObject.Find("Avatar4").collider.enabled);
        Assert.True(Host.Tap("StartButton"));
    }

    [Fact]
    public void FlyThroughWithAnEmptyPathStillStartsTheGame()
    {
        TestWorld.StartGame();
        TestWorld.PickTwoPlayersAndStart();
        Object.FindObjectOfType<XrayAnimation>()._cameraPath = new Transform[0];
        Assert.True(Host.Tap("FlyThroughButton"));
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    [Fact]
    public void DisableClickablesTurnsOffEveryPetAndItem()
    {
        TestWorld.StartTwoPlayerGame();
        TestWorld.EnterLitRoom();
        LPSGameManager.DisableClickables();

        // A false result from Host.Tap is read as the tap not being taken.
        Assert.All(Object.FindObjectsOfType<LPSPetView>(), p => Assert.False(Host.Tap(p.name)));
        Assert.All(Object.FindObjectsOfType<LPSItem>(), i => Assert.False(Host.Tap(i.name)));
    }

    [Fact]
    public void AlertYesLeavesForTheStartMenuAndNoStays()
    {
        TestWorld.StartTwoPlayerGame();
        // Four seconds lets the map's blinking finish before Back is tapped.
        Host.Wait(4f);
        Assert.True(Host.Tap("BackButton"));
        // The open alert is read as title, message and the two button labels.
        Assert.Equal(new[] { "Are you sure?", "Do you want to stop this game?", "Yes", "No" }, EtceteraAndroid.OpenAlert);
        Host.Answer("No");
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);

        TestWorld.EnterLitRoom();
        string room = Application.loadedLevelName;
        Host.Tap("BackButton");
        Host.Answer("No");
        Host.Wait(0.2f);
        Assert.Equal(room, Application.loadedLevelName);
        Host.Tap("BackButton");
        Host.Answer("Yes");
        Host.Wait(0.2f);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);
    }
}
