/*
 * Keeps a history list of scene names on top of Unity's level loading and runs one-time resource
 * setup that also sets a static retina flag. LoadScene pushes onto the history, LoadPreviousScene
 * pops from it, and the getters fill an empty history with the currently loaded level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers {
	public abstract class AppManager {

		private static bool _retina = false;
		private bool _initialized;
		private List<String> _previousScenes = new List<String>();

		protected AppManager () {}

		/// <summary>
		/// Only the first call on an instance does anything. The retina flag is static and shared,
		/// and nothing here sets it back to false.
		/// </summary>
		public void Init(int orthoSize, int targetHeight) {

			if (! this._initialized) {
				ResourceManager.Initialize(orthoSize, targetHeight);

				if (tk2dSystem.CurrentPlatform.Equals("2x")) {
					ResourceManager.USE_RETINA = true;
					AppManager._retina = true;
				}

				this._initialized = true;
			}
		}

		public static bool Retina { 
			get { 
				return AppManager._retina;
			}
		}

		public void ResetSceneHistory(String scene) {
			this._previousScenes.Clear();
			this._previousScenes.Add(scene);
		}

		public String CurrentScene { 
			get {
				// With an empty history, the loaded level becomes the first entry, so this getter
				// never fails on an empty list.
				if (this._previousScenes.Count == 0) {
					this._previousScenes.Add(Application.loadedLevelName);
				}

				return this._previousScenes[this._previousScenes.Count - 1];
			}
		}

		public String PreviousScene { 
			get {
				// Pads the history up to two entries with the loaded level, so with a fresh
				// history the previous scene equals the current one.
				while (this._previousScenes.Count < 2) {
					this._previousScenes.Add(Application.loadedLevelName);
				}

				return this._previousScenes[this._previousScenes.Count - 2];
			}
		}

		public void LoadScene(String scene) {
			this._previousScenes.Add(scene);

			Application.LoadLevel(scene);
		}

		public void LoadPreviousScene() {
			// Both the current and the previous entries are removed because LoadScene pushes the
			// target again: [A,B,C] becomes [A], then loading B gives [A,B].
			if (this._previousScenes.Count >= 2) {
				this._previousScenes.RemoveAt(this._previousScenes.Count - 1);
				String prevScene = this._previousScenes[this._previousScenes.Count - 1];
				this._previousScenes.RemoveAt(this._previousScenes.Count - 1);

				LoadScene(prevScene);
			} else {
				Debug.Log("Not enough scenes in memory to load previous one.");
			}
		}

		public void ReloadScene() {
			// Reloading leaves the history unchanged.
			Application.LoadLevel (Application.loadedLevel);
		}
	}
}
