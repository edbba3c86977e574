using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

/// <summary>
/// App manager.
/// </summary>
public class AppManager {
	/// <summary>
	/// The singleton instance of the AppManager.
	/// </summary>
	private static AppManager _singleton;

    private bool _initialized = false;

    /// <summary>
    /// Scene-name history whose last entry is the scene currently loaded.
    /// </summary>
    private List<string> _previousScenes = new List<string>();

	/// <summary>
	/// Private default constructor to prevent instantiation from other classes.
	/// </summary>
	private AppManager() {
	}

	/// <summary>
	/// The singleton instance of the AppManager.
	/// </summary>
	public static AppManager Singleton {
		get {
			if (_singleton == null) {
				_singleton = new AppManager();
			}
			return _singleton;
		}
	}

	public void Init() {
        if (!_initialized) {
            // Runs only once, however often Init is called.
            ResourceManager.Initialize(1.0f, 1024.0f);
            _initialized = true;
        }
	}

    /// <summary>
    /// Starts the history over with the given scene as its only entry.
    /// </summary>
    public void ResetSceneHistory(string scene) {
        _previousScenes.Clear();
        _previousScenes.Add(scene);
    }

    public void LoadScene(string scene) {
        // Pushed before loading so LoadPreviousScene can step back from it.
        _previousScenes.Add(scene);
        Application.LoadLevel(scene);
    }

    public void LoadPreviousScene() {
        // Example: [A, B, C] drops C, reads B, drops B, and LoadScene(B) pushes it back, giving
        // [A, B]. With fewer than two entries nothing loads.
        if (_previousScenes.Count >= 2) { 
            _previousScenes.RemoveAt(_previousScenes.Count - 1);
            string lastScene = _previousScenes[_previousScenes.Count - 1];
            _previousScenes.RemoveAt(_previousScenes.Count - 1);
            LoadScene(lastScene);
        } else {
            Debug.Log("Not enough scenes in memory to load previous one.");
        }
    }

	/// <summary>
	/// Gets a value indicating whether this <see cref="AppManager"/> is retina.
	/// </summary>
	/// <value><c>true</c> if retina; otherwise, <c>false</c>.</value>
	public static bool Retina {
		get {
			return false;
		}
	}
}
