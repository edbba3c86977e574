/*
 * Remembers in player preferences whether the first-run screen was shown, marking it shown on
 * Start, and routes its buttons to the previous, info or character-select scene.
 */
using UnityEngine;

public class FirstRunScreen : MonoBehaviour {
    private static string VariableName = "HasShownFirstRunScreen";

    public static bool ShowFirstRunscreen {
        get {
            // A missing key reads as 0, so this is true until Start has stored 1.
            return PlayerPrefs.GetInt(VariableName, 0) <= 0;
        }
    }

    protected void Start() {
        PlayerPrefs.SetInt(VariableName, 1);
    }

	public void BackClick() {
		AppManager.Singleton.LoadPreviousScene();
	}
	
	public void ToInfoScreen() {
		InstControl.sSwapPanels = true;
		AppManager.Singleton.LoadScene("Scene_INST");
	}
	
	public void ToGameScreen() {
        AppManager.Singleton.LoadScene("scene_LPS_characterSelect");
	}
}
