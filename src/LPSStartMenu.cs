/*
 * Start menu that routes to character select or the instructions.
 */
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;
using UnityEngine;

/// <summary>
/// Main menu; each visit clears the scene history, all players and the turn flags.
/// </summary>
public class LPSStartMenu : MonoBehaviour
{

    public LocalizedLabel demoExpired;
    public GameObject playBtn;
    public GameObject rulesBtn;
    
    // Use this for initialization
    void Start()
    {
        EasyAnalytics.Instance.sendView("/startscreen");
        AppManager.Singleton.Init();
        // Makes this scene the root of the history that LoadPreviousScene walks back through.
        AppManager.Singleton.ResetSceneHistory("scene_LPS_start_menu");
        LPSGameManager.Singleton.ResetPlayers(); 
        LPSGameManager.Singleton._extraTurn = false;
        LPSGameManager.Singleton._toInfoScreen = false;

        // The null check covers a first launch with no background clip yet; music already playing
        // is left running.
        if (AudioManager.Instance.BackgroundPlayer.clip == null
            || AudioManager.Instance.BackgroundPlayer.clip.name != "Sounds/lps_openingtitles".Remove(0, 7))
        {
            AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/lps_openingtitles");
        }
    }

    public void StartGameClick()
    {
        
        AppManager.Singleton.LoadScene("scene_LPS_characterSelect");
        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

    public void GameGuideClick()
    {
        AppManager.Singleton.LoadScene("Scene_INST");
        // The flag is set on InstControl, which the instructions scene reads.
        InstControl.sSwapPanels = true;
        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
    }

    public void ShuffleClick()
    {
    }
}
