/*
 * Drives the four-player character selection screen. Clicking a player slot calls
 * ToSelectCharacter, which records that slot as _currentPlayer and slides in the character picker.
 * Picking a character then calls SelectCharacter, which writes the avatar to LPSGameManager, greys
 * out that character so no one else can take it, unlocks the next slot and slides back.
 * selectedButtons remembers each player's chosen character button so a later re-pick can free it
 * again. On entry, SetExistingPlayers replays earlier picks through the same path, and the start
 * button leads to the X-ray animation and then the game scene.
 */
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using System;
using UnityEngine;

public class LPSCharacterSelectScene : MonoBehaviour
{
    private const string CharacterOne = "Avatar_1";
    private const string CharacterTwo = "Avatar_2";
    private const string CharacterThree = "Avatar_3";
    private const string CharacterFour = "Avatar_4";

    private const string SelectActive = "playerSelect";
    private const string SelectInactive = "playerSelectGrey";
    private const string StartActive = "player_indicator";
    private const string StartInactive = "player_indicator_grey";
    
    public GameObject _background;
    public tk2dCamera _camera;
    public LayerMask _layerMask;
    public GameObject _selectPlayer;
    public GameObject _selectCharacter;

    public GameObject _startButtonIndicator;
    public GameObject _playerOneIndicator;
    public GameObject _playerTwoIndicator;
    public GameObject _playerThreeIndicator;
    public GameObject _playerFourIndicator;

    public tk2dUIItem _characterOne;
    public tk2dUIItem _characterTwo;
    public tk2dUIItem _characterThree;
    public tk2dUIItem _characterFour;

    public GameObject _xRay;
    public LPSPopup _popup;
    public XrayAnimation _anim;

    private int _currentPlayer = -1;
	private bool _canIncrement = true;
    /// <summary>
    /// Indexed by player number 0 to 3; after a pick it holds the character button that player
    /// took, which ResetCharacter or ToSelectCharacter re-enables.
    /// </summary>
    private GameObject[] selectedButtons = new GameObject[4];
    public float _zoomFactor = 2f;
    /// <summary>
    /// Set only while SetExistingPlayers runs, so SelectCharacter registers restored players
    /// instead of treating them as re-picks.
    /// </summary>
    private bool _loadingCharacters = false;

    // Use this for initialization
    void Start()
    {
        EasyAnalytics.Instance.sendView("/setupscreen");

        // Every slot starts with its avatar hidden; SetCharacter shows it once a player exists.
        _playerOneIndicator.transform.Find("character").gameObject.SetActive(false);
        _playerTwoIndicator.transform.Find("character").gameObject.SetActive(false);
        _playerThreeIndicator.transform.Find("character").gameObject.SetActive(false);
        _playerFourIndicator.transform.Find("character").gameObject.SetActive(false);

        // Locks the start button and slots two to four first, so SetExistingPlayers only has to
        // unlock the ones that earlier players have reached.
        DisableStartButton();
        DisableButton(_playerTwoIndicator);
        DisableButton(_playerThreeIndicator);
        DisableButton(_playerFourIndicator);

        SetExistingPlayers();

        // Removing the seven characters of "Sounds/" leaves "lps_openingtitles", the clip's own
        // name, so music already playing from the menu is not restarted.
        if (AudioManager.Instance.BackgroundPlayer.clip.name != "Sounds/lps_openingtitles".Remove(0,7))
        {
          AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/lps_openingtitles");
        }
    }
    
    /// <summary>
    /// Checks players 0 to 3 in order, each block mirroring a normal pick: it sets _currentPlayer,
    /// registers the avatar, unlocks the next slot and then runs SelectCharacter on the matching
    /// character button. That final call also slides the panels and plays the tap sound.
    /// </summary>
    void SetExistingPlayers()
    {
        if (LPSGameManager.Singleton.PlayerExists(0))
        {
            _loadingCharacters = true;
            _currentPlayer = 0;
            SetCharacter(_playerOneIndicator, LPSGameManager.Singleton.AvatarForPlayer(0));
            selectedButtons[0] = _playerOneIndicator;
            EnableButton(_playerTwoIndicator);
            // Because _loadingCharacters is true, SelectCharacter takes the SetCharacter branch,
            // not ResetCharacter, and it replaces the slot entry in selectedButtons with the
            // character button.
            SelectCharacter(GetButtonForAvatar(LPSGameManager.Singleton.AvatarForPlayer(0)));
        }

        if (LPSGameManager.Singleton.PlayerExists(1))
        {
            _loadingCharacters = true;
            _currentPlayer = 1;
            SetCharacter(_playerTwoIndicator, LPSGameManager.Singleton.AvatarForPlayer(1));
            selectedButtons[1] = _playerTwoIndicator;
            EnableButton(_playerThreeIndicator);
            SelectCharacter(GetButtonForAvatar(LPSGameManager.Singleton.AvatarForPlayer(1)));
        }
        if (LPSGameManager.Singleton.PlayerExists(2))
        {
            _loadingCharacters = true;
            _currentPlayer = 2;
            SetCharacter(_playerThreeIndicator, LPSGameManager.Singleton.AvatarForPlayer(2));
            selectedButtons[2] = _playerThreeIndicator;
            EnableButton(_playerFourIndicator);
            SelectCharacter(GetButtonForAvatar(LPSGameManager.Singleton.AvatarForPlayer(2)));
        }
        if (LPSGameManager.Singleton.PlayerExists(3))
        {
            _loadingCharacters = true;
            _currentPlayer = 3;
            SetCharacter(_playerFourIndicator, LPSGameManager.Singleton.AvatarForPlayer(3));
            selectedButtons[3] = _playerFourIndicator;
            SelectCharacter(GetButtonForAvatar(LPSGameManager.Singleton.AvatarForPlayer(3)));
        }
        _loadingCharacters = false;
    }

    /// <summary>
    /// Finds a character button by comparing each button's current sprite name with the avatar
    /// name, in order one to four, and returns null if none matches.
    /// </summary>
    tk2dUIItem GetButtonForAvatar(string avatar)
    {
        if (_characterOne.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name == avatar)
        {
            return _characterOne;
        }
        else if (_characterTwo.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name == avatar)
        {
            return _characterTwo;
        }
        else if (_characterThree.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name == avatar)
        {
            return _characterThree;
        }
        else if (_characterFour.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name == avatar)
        {
            return _characterFour;
        }
        return null;
    }

	void ToSelectPlayer()
	{
		// Lets slot clicks through again now that the pick is done.
		_canIncrement = true;
		iTween.MoveTo(_selectPlayer, iTween.Hash("x", 0, "time", 2f));
		iTween.MoveTo(_selectCharacter, iTween.Hash("x", 2, "time", 2f));
        iTween.MoveTo(_background, iTween.Hash("x", -0.75, "time", 2f));
        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
	}

    public void ToSelectCharacter(tk2dUIItem sender)
    {
        string name = sender.name;
        // Reads the player number from the sender's name: everything from index six on is parsed
        // and one is subtracted, so a name ending "2" gives player 1.
        int nr = Int32.Parse(name.Substring(6)) - 1;

		// Ignores the click while a pick is in progress, or once the fourth player exists.
		if (!_canIncrement || LPSGameManager.Singleton.PlayerExists(3)) 
		{
			return;
		}

        _currentPlayer = nr;
		_canIncrement = false;
		iTween.MoveTo(_selectPlayer, iTween.Hash("x", -2, "time", 2f));
		iTween.MoveTo(_selectCharacter, iTween.Hash("x", 0, "time", 2f));
        iTween.MoveTo(_background, iTween.Hash("x", -0.9, "time", 2f));

        // For a player who already has a character, the old choice is returned to the pool
        // straight away so the same character can be picked again.
        if (LPSGameManager.Singleton.PlayerExists(_currentPlayer))
        {
            selectedButtons[_currentPlayer].transform.Find("character").GetComponent<tk2dSprite>().color = Color.white;
            selectedButtons[_currentPlayer].collider.enabled = true;
        }

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

	public void StartGame()
	{
        // Only shows the popup and slides the slot panel away; the popup's own action leads on to
        // StartRealGame.
        _popup.Show(string.Empty, string.Empty, "msg_cards", true);
		iTween.MoveTo (_selectPlayer, iTween.Hash ("x", -2, "time", 2f));

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
	}

    public void StartRealGame()
    {
        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
        _xRay.SetActive(true);
        _popup.Hide();
        // StartRealRealGame runs when the X-ray reveal ends.
        _anim.StartAnimation(StartRealRealGame);
    }

    public void StartRealGameTEMP()
    {
        _xRay.SetActive(true);
        _popup.Hide();
        // Same as StartRealGame but without the tap sound, and with the animation in its camera
        // fly-through mode.
        _anim.StartAnimation(StartRealRealGame, true);
    }

    public void StartRealRealGame()
    {
        // Pets are handed out before the game scene loads.
        LPSGameManager.Singleton.DistributePets();
        AppManager.Singleton.LoadScene("scene_LPS_game");

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

    public void BackClick()
    {
        AppManager.Singleton.LoadPreviousScene();

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

    public void InfoClick()
    {
        AppManager.Singleton.LoadScene("Scene_INST");

        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");

    }

    /// <summary>
    /// The switch picks the slot of _currentPlayer and unlocks the following slot. The start button
    /// unlocks at player index 1, so at least two players are needed. A null sender, as
    /// GetButtonForAvatar can return, gets only this unlocking.
    /// </summary>
    public void SelectCharacter(tk2dUIItem sender)
    {
        GameObject selectedBtn = null;

        switch (_currentPlayer)
        {
            case 0:
                selectedBtn = _playerOneIndicator;
                EnableButton(_playerTwoIndicator);
                break;
            case 1:
                selectedBtn = _playerTwoIndicator;
                EnableButton(_playerThreeIndicator);
                EnableStartButton();
                break;
            case 2:
                selectedBtn = _playerThreeIndicator;
                EnableButton(_playerFourIndicator);
                break;
            case 3:
                selectedBtn = _playerFourIndicator;
                break;
            default:
                break;
        }

        if (sender != null)
        {
            // A re-pick by an existing player goes through ResetCharacter, which uses ChangePlayer
            // instead of AddPlayer.
            if (LPSGameManager.Singleton.PlayerExists(_currentPlayer) && !_loadingCharacters)
            {
                ResetCharacter(selectedBtn, sender.gameObject.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name);
            }
            else
            {
                SetCharacter(selectedBtn, sender.gameObject.transform.Find("character").GetComponent<tk2dSprite>().CurrentSprite.name);
            }
            selectedButtons[_currentPlayer] = sender.gameObject;
            // The grey tint and disabled collider mark the character as taken and block further
            // clicks on it.
            sender.gameObject.transform.Find("character").GetComponent<tk2dSprite>().color = Color.gray;
            sender.gameObject.collider.enabled = false;
            ToSelectPlayer();
        }
    }

    void EnableStartButton()
    {
        _startButtonIndicator.transform.Find("Background").GetComponent<tk2dSprite>().SetSprite(StartActive);
        _startButtonIndicator.GetComponent<tk2dUIItem>().enabled = true;
    }

    void DisableStartButton()
    {
        _startButtonIndicator.transform.Find("Background").GetComponent<tk2dSprite>().SetSprite(StartInactive);
        _startButtonIndicator.GetComponent<tk2dUIItem>().enabled = false;
    }

    private void EnableButton(GameObject btn)
    {
        btn.transform.Find("Background").GetComponent<tk2dSprite>().SetSprite(SelectActive);
        btn.GetComponent<tk2dUIItem>().enabled = true;
    }

    private void DisableButton(GameObject btn)
    {
        btn.transform.Find("Background").GetComponent<tk2dSprite>().SetSprite(SelectInactive);
        btn.GetComponent<tk2dUIItem>().enabled = false;
    }

    /// <summary>
    /// Frees the player's previous character before applying the new sprite, so _currentPlayer must
    /// still point at that player when this runs.
    /// </summary>
    void ResetCharacter(GameObject btn, string characterName)
    {
        selectedButtons[_currentPlayer].transform.Find("character").GetComponent<tk2dSprite>().color = Color.white;
        selectedButtons[_currentPlayer].collider.enabled = true;
        btn.transform.Find("character").GetComponent<tk2dSprite>().SetSprite(characterName);
        LPSGameManager.Singleton.ChangePlayer(_currentPlayer, characterName);
    }

    /// <summary>
    /// Besides registering the player, hides the slot's label and background so that only the
    /// avatar shows.
    /// </summary>
    void SetCharacter(GameObject btn, string characterName)
    {
        btn.transform.Find("character").GetComponent<tk2dSprite>().SetSprite(characterName);
        LPSGameManager.Singleton.AddPlayer(_currentPlayer, characterName);
        btn.transform.Find("character").gameObject.SetActive(true);
        btn.transform.Find("Label").gameObject.SetActive(false);
        btn.transform.Find("Background").gameObject.SetActive(false);
    }
}
