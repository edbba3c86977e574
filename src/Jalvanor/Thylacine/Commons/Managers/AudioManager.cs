/*
 * A lazily created singleton component plays a looping background track on one AudioSource and
 * other sounds on a growing pool of AudioSources, all on the same GameObject that persists across
 * scene loads. Each pooled source is wrapped in an AudioObject holding a private flag and an
 * optional stop callback, and InternPlayAudio reuses only an idle wrapper. Clips load from
 * Resources by path, or at random from a folder. The mute setting covers the background and all
 * pooled sources, and SetNewClip reapplies it each time a clip is set. A cross-fade coroutine
 * replaces the background source with a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers {
	public class AudioManager : MonoBehaviour {

		/// <summary>
		/// Wraps a pooled AudioSource; the constructor rejects a null source, so Source is never
		/// null.
		/// </summary>
		private class AudioObject {
			private AudioSource source;

			public bool isPrivate = false;
			public Action onStoppedPlaying;

			public AudioObject(AudioSource src) {
				this.source = src;
				if (this.source == null) {
					throw new Exception("source for AudioObject can't be null");
				}
			}

			public AudioSource Source { 
				get { 
					return this.source;
				}
			}

			/// <summary>
			/// A source counts as idle only when it is not playing, not reserved as private, and
			/// has no stop callback waiting to run.
			/// </summary>
			public bool CanBeReused { 
				get { 
					return this.onStoppedPlaying == null && !this.source.isPlaying && !this.isPrivate;
				}
			}

			/// <summary>
			/// Clears the private reservation and stops the source through StopAudio, which also
			/// drops the callback, so the wrapper becomes reusable once playback stops.
			/// </summary>
			public void Release() {
				this.isPrivate = false;
				AudioManager.Instance.StopAudio(this.source);
			}
		};


		private List<AudioObject> audioObjects = new List<AudioObject>();
		

		private AudioSource backgroundPlayer;
		private bool mute = false;

		private AudioManager() {}
		

		private static AudioManager instance = null;
		/// <summary>
		/// Returns null once OnDestroy has run, so callers must handle null. The first call builds
		/// the GameObject with this component and a looping background source with panLevel 0.
		/// </summary>
		public static AudioManager Instance {
			get {
				if (sShuttingDown) {
					Debug.LogWarning("Getting Audiomanager instance while shutting down! - Ignore this while stopping play mode in editor");
					return null;
				}

				if (instance == null) {
					GameObject manager = new GameObject("AudioManager");
					instance = manager.AddComponent(typeof(AudioManager)) as AudioManager;
					instance.backgroundPlayer = manager.AddComponent(typeof(AudioSource)) as AudioSource;
					instance.backgroundPlayer.panLevel = 0;
					instance.backgroundPlayer.loop = true;
					DontDestroyOnLoad( manager );
				}

				return instance;
			}
		}

		public AudioSource BackgroundPlayer { 
			get {
				return this.backgroundPlayer;
			}
		}

		/// <summary>
		/// Returns an empty string when there is no clip or the background is stopped or paused.
		/// </summary>
		public String CurrentBackgroundClip { 
			get {
				if (this.BackgroundPlayer.clip != null && this.BackgroundPlayer.isPlaying) {
					return this.BackgroundPlayer.clip.name;
				}

				return String.Empty;
			}
		}
		
		public bool Mute { 
			get {
				return this.mute;
			}
			// Sets mute on sources that already exist; sources that get a clip later pick it up in
			// SetNewClip.
			set {
				this.mute = value;
				this.backgroundPlayer.mute = this.mute;

				foreach (AudioObject obj in this.audioObjects) {
					obj.Source.mute = this.mute;
				}
			}
		}


		/// <summary>
		/// The old track is stopped first, so if the clip cannot be loaded the background stays
		/// silent and null is returned.
		/// </summary>
		public AudioSource PlayBackgroundAudioFromResource(String audioPath) {
			this.StopBackgroundAudio();
			
			AudioClip clip = this.GetAudioClipFromResource(audioPath);
			if (clip != null) {
				this.SetNewClip(this.backgroundPlayer, clip);
				this.backgroundPlayer.loop = true;
				this.backgroundPlayer.Play();
				return this.backgroundPlayer;
			}
			
			return null;
		}
		
		public void StopBackgroundAudio() {
			this.backgroundPlayer.Stop();
		}
		
		public void PauseBackgroundAudio() {
			this.backgroundPlayer.Pause();
		}
		
		public void ResumeBackgroundAudio() {
			this.backgroundPlayer.Play();
		}
		
		/// <summary>
		/// If the clip cannot be loaded, nothing changes. Otherwise the new source starts at volume
		/// 1 until the coroutine's first step sets it to 0.
		/// </summary>
		public void CrossFadeBackgroundAudioFromResource(String audioPath, float duration) {
			AudioClip clip = this.GetAudioClipFromResource(audioPath);
			if (clip != null) {
				AudioSource newBackGroundPlayer = instance.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				this.SetNewClip(newBackGroundPlayer, clip);
				newBackGroundPlayer.loop = true;
				newBackGroundPlayer.Play();
				
				this.StartCoroutine(this.CrossFadeBackGround(newBackGroundPlayer, duration));
			}
		}		
		
		/// <summary>
		/// Linear fade over real frame time: with a starting volume of 0.8 and a duration of 2, at
		/// 0.5 seconds the new source is at 0.2 and the old one at 0.6. With a duration of 0 or
		/// less the loop is skipped and the swap happens at once. At the end the new source takes
		/// the old starting volume, and the old component is destroyed and replaced.
		/// </summary>
		private IEnumerator CrossFadeBackGround(AudioSource newBackGroundPlayer, float duration) {
			float currentVolume = this.backgroundPlayer.volume;
			float currentTime = 0;
			
			while (currentTime < duration) {
				newBackGroundPlayer.volume = Mathf.Lerp(0, currentVolume, currentTime / duration);
				this.backgroundPlayer.volume = Mathf.Lerp(currentVolume, 0, currentTime / duration);
				
				yield return null;
					
				currentTime += Time.deltaTime;
			}
			
			newBackGroundPlayer.volume = currentVolume;
			
			GameObject.Destroy(this.backgroundPlayer);
			
			this.backgroundPlayer = newBackGroundPlayer;
		}

		/*
		 * public audiosource methods
		 */

		public AudioSource PlayRandomAudioFromFolder(String folder) {
			AudioClip[] sounds = this.GetAudioClipsFromResourceFolder(folder);
			if (sounds == null || sounds.Length == 0) {
				return null;
			}
			// The int overload of Random.Range excludes its maximum, so the index stays within 0
			// to Length - 1.
			return this.InternPlayAudio(sounds[UnityEngine.Random.Range(0, sounds.Length)], false, null);
		}

		public AudioSource PlayPrivateRandomAudioFromFolder(String folder) {
			AudioClip[] sounds = this.GetAudioClipsFromResourceFolder(folder);
			if (sounds == null || sounds.Length == 0) {
				return null;
			}
			return this.InternPlayAudio(sounds[UnityEngine.Random.Range(0, sounds.Length)], true, null);
		}

		[Obsolete("Use PlayRandomAudioFromFolder or PlayPrivateRandomAudioFromFolder for a private audio source")]
		public AudioSource PlayRandomAudioFromFolder(String folder, bool privateSource) {
			AudioClip[] sounds = this.GetAudioClipsFromResourceFolder(folder);
			if (sounds == null || sounds.Length == 0) {
				return null;
			}
			return this.PlayAudio(sounds[UnityEngine.Random.Range(0, sounds.Length)], privateSource);
		}

		public AudioSource PlayAudioFromResource(String audioPath) {
			return this.PlayAudioFromResource(audioPath, null);
		}

		public AudioSource PlayAudioFromResource(String audioPath, Action onStoppedPlaying) {
			AudioClip clip = this.GetAudioClipFromResource(audioPath);
			if (clip == null) {
				return null;
			}
			return this.PlayAudio(clip, onStoppedPlaying);
		}

		public AudioSource PlayPrivateAudioFromResource(string audioPath) {
			AudioClip clip = this.GetAudioClipFromResource(audioPath);
			if (clip == null) {
				return null;
			}
			return this.PlayPrivateAudio(clip);
		}

		[Obsolete("Use PlayAudioFromResource or PlayPrivateAudioFromResource for a private audio source")]
		public AudioSource PlayAudioFromResource(String audioPath, bool privateSource) {
			AudioClip clip = this.GetAudioClipFromResource(audioPath);
			if (clip == null) {
				return null;
			}
			
			if (privateSource) {
				return this.PlayPrivateAudio(clip);
			}
			else {
				return this.PlayAudio(clip);
			}
		}

		public AudioSource PlayAudio(AudioClip clip) {
			return this.PlayAudio(clip, null);
		}

		public AudioSource PlayAudio(AudioClip clip, Action onStoppedPlaying) {
			return this.InternPlayAudio(clip, false, onStoppedPlaying);
		}

		public AudioSource PlayPrivateAudio(AudioClip clip) {
			return this.InternPlayAudio(clip, true, null);
		}

		[Obsolete("Use PlayAudio or PlayPrivateAudio for a private audio source")]
		public AudioSource PlayAudio(AudioClip clip, bool privateSource) {
			return this.InternPlayAudio(clip, privateSource, null);
		}
	
		/// <summary>
		/// Matches by clip reference, so every pooled source playing this clip is stopped.
		/// </summary>
		public void StopAudio(AudioClip clip) {
			for (int i = 0; i < this.audioObjects.Count; i++) {
				if (this.audioObjects[i].Source.clip == clip) {
					this.StopAudio(this.audioObjects[i].Source);
				}
			}
		}

		/// <summary>
		/// Stops any source, including ones outside the pool. It clears the callbacks of the
		/// wrappers that use this source, so UpdateAudioObject finds them null and does not fire
		/// them. The private flag is kept.
		/// </summary>
		public void StopAudio(AudioSource source) {
			if (source == null) {
				return;
			}
			
			source.Stop();
			
			List<AudioObject> usingObjects = this.audioObjects.FindAll(delegate(AudioObject obj) {
				return obj.Source == source;
			});
			
			foreach (AudioObject obj in usingObjects) {
				obj.onStoppedPlaying = null;
			}
		}
	
		public void StopAudio() {
			for (int i = 0; i < this.audioObjects.Count; i++) {
				this.StopAudio(this.audioObjects[i].Source);
			}
		}
	
		/// <summary>
		/// Private sources keep playing; only shared ones are stopped.
		/// </summary>
		public void StopAudioPublic() {
			for (int i = 0; i < this.audioObjects.Count; i++) {
				if (! this.audioObjects[i].isPrivate) {
					this.StopAudio(this.audioObjects[i].Source);
				}
			}
		}
		
		[Obsolete("Use StopAudio instead because its the same")]
		public void StopForegroundAudio() {
			for (int i = 0; i < this.audioObjects.Count; i++) {
				if (this.audioObjects[i].Source != this.backgroundPlayer) {
					StopAudio(this.audioObjects[i].Source);
				}
			}
			
		}

		/*
		 * intern methods
		 */

		private AudioSource InternPlayAudio(AudioClip clip, bool privateSource, Action onStoppedPlaying) {
			// Takes the first idle wrapper in list order. If none is idle, a new AudioSource is
			// added, so the pool only shrinks through RemoveAudioSource.
			AudioObject audioObj = this.audioObjects.Find(delegate(AudioObject obj) {
				return obj.CanBeReused;
			});

			if (audioObj == null) {
				AudioSource newSource = instance.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				audioObj = new AudioObject(newSource);
				this.audioObjects.Add(audioObj);
			}

			this.SetNewClip(audioObj.Source, clip);
			audioObj.isPrivate = privateSource;
			audioObj.onStoppedPlaying = onStoppedPlaying;
			audioObj.Source.Play();
			
			// The watcher coroutine runs only when a callback is given, since it exists only to
			// fire it.
			if (onStoppedPlaying != null) {
				this.StartCoroutine(this.UpdateAudioObject(audioObj));
			}

			return audioObj.Source;
		}

		/// <summary>
		/// Checks once per frame. The loop also ends when the source is paused, because isPlaying
		/// is then false. Clearing the callback afterwards makes the wrapper reusable.
		/// </summary>
		private IEnumerator UpdateAudioObject(AudioObject audioObj) {
			while (audioObj.Source.isPlaying) {
				yield return null;
			}
			
			if (audioObj.onStoppedPlaying != null) {
				audioObj.onStoppedPlaying();
			}

			audioObj.onStoppedPlaying = null;
		}

		/// <summary>
		/// Returns null with a warning for an empty path, a missing resource, or a resource that is
		/// not an AudioClip.
		/// </summary>
		private AudioClip GetAudioClipFromResource(String audioPath) {
			if (String.IsNullOrEmpty(audioPath)) {
				Debug.LogWarning("AudioManager::PlayAudioFromResource - parameter audioPath is null or empty.");
				return null;
			}

			AudioClip clip = Resources.Load(audioPath) as AudioClip;
			if (clip == null) {
				Debug.LogWarning("AudioManager::PlayAudioFromResource - audio resource '" + audioPath + "' not found.");
			}

			return clip;
		}
		
		private AudioClip[] GetAudioClipsFromResourceFolder(String folder) {
			if (String.IsNullOrEmpty(folder)) {
				Debug.LogWarning("AudioManager::PlayRandomAudioFromFolder - parameter folder is null or empty.");
				return null;
			}

			// Loads every AudioClip under the folder path. An empty result is reported and turned
			// into null, so callers check for null only.
			AudioClip[] clips = Resources.LoadAll<AudioClip>(folder);
			if (clips.Length == 0) {
				Debug.LogWarning("AudioManager::PlayRandomAudioFromFolder - no audio resources found in folder '" + folder + "'.");
				return null;
			}
			return clips;
		}

		/// <summary>
		/// A reused source keeps its old settings, so they are reset here: volume 1, current mute
		/// state, no loop, pan 0. Background callers turn loop back on afterwards.
		/// </summary>
		private void SetNewClip(AudioSource audioSource, AudioClip clip) {
			audioSource.volume = 1f;
			audioSource.mute = this.mute;
			audioSource.loop = false;
			audioSource.panLevel = 0;
			audioSource.clip = clip;
		}

		/// <summary>
		/// Removes every wrapper of this source from the pool and destroys the component, so
		/// references handed out earlier become invalid.
		/// </summary>
		public void RemoveAudioSource(AudioSource source) {
			if (source == null) {
				return;
			}

			this.audioObjects.RemoveAll(delegate(AudioObject obj) {
				return obj.Source == source;
			});
			
			GameObject.Destroy(source);
		}

		/// <summary>
		/// Frees private reservations; see AudioObject.Release.
		/// </summary>
		public void ReleaseAudioSource(AudioSource source) {
			if (source == null) {
				return;
			}

			List<AudioObject> usingObjects = this.audioObjects.FindAll(delegate(AudioObject obj) {
				return obj.Source == source;
			});
			
			foreach (AudioObject obj in usingObjects) {
				obj.Release();
			}
		}

		public void Unmute() {
			this.Mute = false;
		}

		private static bool sShuttingDown;
		/// <summary>
		/// Sets a static flag that is never cleared, so after destruction Instance returns null
		/// rather than building a new manager.
		/// </summary>
		private void OnDestroy() {
			sShuttingDown = true;
		}
	}
}
