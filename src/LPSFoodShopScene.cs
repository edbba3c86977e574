/*
 * Food shop stop between turns. When the milkshake flag is set it plays the door animation, clears
 * the flag so the detour runs once, and then loads the shake scene. Otherwise it returns to the
 * game scene after _returnTime seconds.
 */
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

public class LPSFoodShopScene : MonoBehaviour
{
	public LPSFoodshopSitAnimation _animation;
    public float _returnTime = 1.5f;

	
	// Use this for initialization
	void Start ()
	{
        AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/lps_loop2");

        if (LPSGameManager.Singleton._toMilkshake)
        {
            AudioManager.Instance.PlayAudioFromResource("Sounds/lps_shopdooropen");
            LPSGameManager.Singleton._toMilkshake = false;
            _animation.StartAnimation(ToMilkShake);
        }
        else
        {
            // Invoke calls BackClick by name after the delay.
            Invoke("BackClick", _returnTime);
        }
	}
	
	public void BackClick()
	{
		AppManager.Singleton.LoadScene("scene_LPS_game");
	}

    public void ToMilkShake()
    {
        AppManager.Singleton.LoadScene("scene_LPS_shake");
    }

    public void InfoClick()
    {
    }
}
