/*
 * Shows the slideshow only while a PlayerPrefs flag is unset, and otherwise removes itself.
 */
using UnityEngine;

public class AppPlaySpawner : MonoBehaviour
{
    const string _hasShownWizard = "hasShownWizard";
	public tk2dCamera _camera;
	public AppPlayControl _appPlay;
	public bool _alwaysShowWizard;

	void Start() {
		// Overrides any inspector value, so only the stored flag decides.
		_alwaysShowWizard = false;

		if(PlayerPrefs.GetInt(_hasShownWizard, 0) <= 0 || _alwaysShowWizard)
		{
			PlayerPrefs.SetInt(_hasShownWizard, 1);
			SpawnAppPlay();
			
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActive(true);
		}
		else {
			Destroy(gameObject);
		}
	}

	private void SpawnAppPlay() {
		tk2dCamera newCam = Instantiate(_camera) as tk2dCamera;
		// The camera is placed far off at x 3000 with the control as its child, and _camera is set
		// before the control's Start anchors objects to it.
		newCam.transform.position = new Vector3(3000, 0, 0);
		
		AppPlayControl control = Instantiate(_appPlay) as AppPlayControl;
		control.transform.parent = newCam.transform;
		control.transform.localPosition = new Vector3(0, 0, 10);
		control._camera = newCam.ScreenCamera;
		
		// Reparenting under the control means this spawner is destroyed along with it.
		this.transform.parent = control.transform;
	}
}
