/*
 * Runs the main board, one turn per visit. On entry, a pending milkshake trip walks the camera to
 * the food shop at once. A fresh turn advances the player, redistributes rooms and blinks the
 * lights, while clicks stay blocked. A return from an extra turn or the info screen keeps the same
 * player and restores the lights. A lit room's click zooms the camera onto it, then loads that
 * room's scene. The turn flags live on LPSGameManager, so they carry across scene loads.
 */
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using Jalvanor.Thylacine.Commons.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LPSGameScene : MonoBehaviour
{
    public GameObject _background;
    public GameObject _footprintContainer;
    public GameObject _lightsContainer;
    public tk2dUIItem InfoButton;
    public LPSSpawner _spawner;
    public tk2dCamera _camera;
    public LayerMask _layerMask;
    public GameObject _playerIndicator;
    public tk2dSprite _avatarImage;
    public LocalizedLabel _avatarName;
    public float _zoomFactor = 2f;
    public float _walkTime = 2f;
    public LPSFoodshopAnimation _foodShopAnimation;
    private List<GameObject> _footprints = new List<GameObject>();
    private List<LPSLightsView> _lights = new List<LPSLightsView>();

    private bool _canClick = true;
    // Use this for initialization

    void Start()
    {
        EasyAnalytics.Instance.sendView("/gamescene");

        for (int i = 0; i < _footprintContainer.transform.childCount; ++i)
        {
            _footprints.Add(_footprintContainer.transform.GetChild(i).gameObject);
            // Footprints are gathered and hidden at start.
            _footprintContainer.transform.GetChild(i).gameObject.renderer.enabled = false;
        }

        LPSLightsView[] lights = _lightsContainer.GetComponentsInChildren<LPSLightsView>();
        foreach (LPSLightsView l in lights)
        {
            _lights.Add(l);
        }

        if (LPSGameManager.Singleton._toMilkshake)
        {

            AudioManager.Instance.PlayAudioFromResource("Sounds/lps_conclusion2");

            // The milkshake trip runs on its own, so room clicks and the info button are blocked.
            _canClick = false;
            InfoButton.enabled = false;
            // Moves the indicator out of view for the walk to the food shop.
            _playerIndicator.transform.position = new Vector3(-101f,100f,100f);
            FoodShopClick();
        }
        else
        {
			// Cross-fades when other music is playing, to avoid a hard cut.
			if(AudioManager.Instance.BackgroundPlayer.isPlaying)
			{
				AudioManager.Instance.CrossFadeBackgroundAudioFromResource("Sounds/game_ambient",1);
			}
			else
			{
				AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/game_ambient");
			}
            _foodShopAnimation.gameObject.SetActive(false);
         
            // Extra turns and visits to the info screen set these flags, so coming back neither
            // advances the player nor reshuffles rooms.
            if (!LPSGameManager.Singleton._extraTurn && !LPSGameManager.Singleton._toInfoScreen)
            {
                NextPlayer();
                LPSGameManager.Singleton.DistributeRooms();
                // Random.Range with integers excludes the upper bound, so times is 1 or 2, and
                // BlinkLights runs 2 or 3 one-second cycles.
                StartCoroutine(BlinkLights(UnityEngine.Random.Range(1, 3)));
            }
            else
            {
                foreach (LPSLightsView l in _lights)
                {
                    // Each light simply mirrors whether its room is active, with no blinking.
                    l.Active = LPSGameManager.Singleton.GetRoomByType(l._roomType).Active;
                }
                SamePlayer();
                LPSGameManager.Singleton._extraTurn = false;
                LPSGameManager.Singleton._toInfoScreen = false;
            }
            iTween.MoveFrom(_playerIndicator, iTween.Hash("y", -0.25f, "x", 0.22f, "time", 1f, "islocal", true)); 
        }
        
        // The static event is removed again in OnDestroy, so a destroyed scene is no longer
        // called.
        EtceteraAndroidManager.alertButtonClickedEvent += HandleAlertButtonClickedEvent;

    }

    void OnDestroy()
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= HandleAlertButtonClickedEvent;
    }

    /// <summary>
    /// Any alert button other than the localized "No" text goes back to the start menu.
    /// </summary>
    void HandleAlertButtonClickedEvent (string obj)
    {
        string cancelString = LanguageManager.Singleton.GetValue("msgNo");

        if(!obj.Equals(cancelString))
            AppManager.Singleton.LoadScene("scene_LPS_start_menu");
    }

    public void FoodShopClick()
	{
		// The camera walks linearly over _walkTime while the animation plays; the scene change
		// waits for the animation callback.
		iTween.MoveTo(_camera.gameObject, iTween.Hash("x", 0.55f, "time", _walkTime, "easetype", iTween.EaseType.linear));
        foreach (LPSLightsView l in _lights)
        {
            l.Active = false;
        }

        _foodShopAnimation.StartAnimation(MovingToFoodShopComplete);
    }

	public void MovingToFoodShopComplete()
	{
		AudioManager.Instance.StopAudio();
		AppManager.Singleton.LoadScene("scene_LPS_food_shop");
	}

    public void PetShopClick(tk2dUIItem sender)
    {
        if (!_canClick)
            return;

        // Inactive rooms ignore clicks; the same gate appears in every room handler.
        if (LPSGameManager.Singleton.GetRoomByType(ROOM.PET_SHOP).Active)
        {
            // The room type is recorded before the zoom so the loaded scene can read it.
            LPSGameManager.Singleton._currentRoomType = ROOM.PET_SHOP;
            StartCoroutine(LoadScene("scene_LPS_pet_shop", sender));
        }
    }

    public void DayCampClick(tk2dUIItem sender)
    {
        if (!_canClick)
            return;
       
        if (LPSGameManager.Singleton.GetRoomByType(ROOM.DAY_CAMP).Active)
        {
            LPSGameManager.Singleton._currentRoomType = ROOM.DAY_CAMP;
            StartCoroutine(LoadScene("scene_LPS_day_camp", sender));
        }
    }

    public void DaySpaClick(tk2dUIItem sender)
    {
        if (!_canClick)
            return;

        if (LPSGameManager.Singleton.GetRoomByType(ROOM.DAY_SPA).Active)
        {
            LPSGameManager.Singleton._currentRoomType = ROOM.DAY_SPA;
            StartCoroutine(LoadScene("scene_LPS_day_spa", sender));
        }
    }

    public void BedroomClick(tk2dUIItem sender)
    {
        if (!_canClick)
            return;

        if (LPSGameManager.Singleton.GetRoomByType(ROOM.BEDROOM).Active)
        {
            LPSGameManager.Singleton._currentRoomType = ROOM.BEDROOM;
            StartCoroutine(LoadScene("scene_LPS_blythe_bedroom", sender));
        }
    }

    public void RoofClick(tk2dUIItem sender)
    {
        if (!_canClick)
            return;

        if (LPSGameManager.Singleton.GetRoomByType(ROOM.ROOF).Active)
        {
            LPSGameManager.Singleton._currentRoomType = ROOM.ROOF;
            StartCoroutine(LoadScene("scene_LPS_roof", sender));
        }
    }

    IEnumerator LoadScene(string scene, tk2dUIItem sender)
    {
        GeneralUtil.HideMask(_camera, _layerMask);

        Vector3 startPos = _camera.gameObject.transform.position;
        Vector3 endPos = sender.gameObject.transform.position;

        float startZoom = _camera.ZoomFactor;
        float zoom = _camera.ZoomFactor;

        // Zoom grows by 2 per second, and position follows it as the fraction t = (zoom -
        // startZoom) / (_zoomFactor - startZoom). With startZoom 1 and _zoomFactor 2, zoom 1.5
        // gives t = 0.5, halfway to the room. If the camera already meets _zoomFactor, the loop is
        // skipped and the scene loads at once.
        while (zoom < _zoomFactor)
        {
            _camera.ZoomFactor = zoom;
            _camera.gameObject.transform.position = new Vector3(
                Mathf.Lerp(startPos.x, endPos.x, (zoom - startZoom) / (_zoomFactor - startZoom)),
                Mathf.Lerp(startPos.y, endPos.y, (zoom - startZoom) / (_zoomFactor - startZoom)),
                Mathf.Lerp(startPos.z, endPos.z, (zoom - startZoom) / (_zoomFactor - startZoom)));
            yield return 0;
            zoom += Time.deltaTime * 2;
        }

        // Pets are moved for the target scene before it loads.
        LPSGameManager.Singleton.MoveDynamicPets(scene);

        AppManager.Singleton.LoadScene(scene);
    }

    public void BackClick()
    {
        if (!_canClick)
            return;

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");

        string title = LanguageManager.Singleton.GetValue("msgAreYouSureTitle");
        string message = LanguageManager.Singleton.GetValue("msgAreYouSure");

        string yesBtn = LanguageManager.Singleton.GetValue("msgYes");
        string noBtn = LanguageManager.Singleton.GetValue("msgNo");

        // The answer arrives through HandleAlertButtonClickedEvent.
        EtceteraAndroid.showAlert(title, message, yesBtn, noBtn);
    }

    public void ToStartMenu()
    {
        AppManager.Singleton.LoadScene("scene_LPS_start_menu");

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

    public void InfoClick()
    {
        // Setting this flag means the return to this scene keeps the same player.
        LPSGameManager.Singleton._toInfoScreen = true;
        AppManager.Singleton.LoadScene("Scene_INST");

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");

    }

    public void SamePlayer()
    {
        SetPlayerImage(LPSGameManager.Singleton.CurrentPlayer, LPSGameManager.Singleton.CurrentPlayerAvatar);

    }

    public void NextPlayer()
    {
        
        // Arguments are evaluated left to right, so NextPlayer is read before CurrentPlayerAvatar.
        SetPlayerImage(LPSGameManager.Singleton.NextPlayer, LPSGameManager.Singleton.CurrentPlayerAvatar);
    }

    public void SetPlayerImage(int nr, string avatarName)
    {
        _avatarImage.SetSprite(avatarName); 
        // The player index is zero-based, while the label key is one-based: nr 0 gives
        // "btn_player1".
        String s = "btn_player" + (nr + 1);
        _avatarName.Key = s;
    }

    private IEnumerator BlinkLights(int times)
    {
        _canClick = false;

        // The loop is inclusive, so it runs times + 1 on/off cycles of half a second each.
        for (int i = 0; i<= times; i++)
        {
            foreach (LPSLightsView l in _lights)
            {
                l.Active = true;
            }
            yield return new WaitForSeconds(0.5f);

            foreach (LPSLightsView l in _lights)
            {
                l.Active = false;
            }
            yield return new WaitForSeconds(0.5f);
        }

        foreach (LPSLightsView l in _lights)
        {
            l.Active = LPSGameManager.Singleton.GetRoomByType(l._roomType).Active;
        }

        _canClick = true;
    }
}
