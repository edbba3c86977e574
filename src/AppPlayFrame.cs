/*
 * Holds one slideshow frame: cloned images keyed by animation id, their recorded start state,
 * timed animations and an optional localized audio clip. Show resets the images, runs the
 * animations on a coroutine hosted by a CoroutineInstance added to the frame's parent, and
 * publishes the description through AppPlayControl._fieldText. Hide stops the tweens and audio and
 * deactivates the parent, and Play starts the audio separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.Managers;

public class AppPlayFrame {

	struct AppPlayAnimation {
		public int ID;			
		public float Delay;
		public float Duration;
		public Vector3? ToPosition;
		public Vector3? ToRotation;
		public Vector3? ToScale;
		public Vector4? ToColor;
	}
	struct TransformInfo {
		public Vector3 Position;
		public Vector3 Scale;
		public Quaternion Rotation;
		public Color StartColor;
	}
	private GameObject _parent;
	private MonoBehaviour _coroutineObject;
	private AppPlayImages _imageContainer;
	private string _audioPath;
	private AudioSource _clipReference;
	private string _description;
	private AppPlayLoopType _loopType;

	private List<AppPlayAnimation> _animations = new List<AppPlayAnimation>();
	private Dictionary<int, GameObject> _images = new Dictionary<int, GameObject>();
	private Dictionary<int, TransformInfo> _imageStartPositions = new Dictionary<int, TransformInfo>();

	public AppPlayFrame(AppPlayImages imageContainer, GameObject parent, string description, string audioFile, AppPlayLoopType loopType) {
		_parent = parent;
		// The parent hosts the coroutines, and deactivating it in Hide also stops them under
		// Unity's rules; frames start hidden until Show.
		_coroutineObject = _parent.AddComponent<CoroutineInstance>();
		_parent.SetActive(false);
		_imageContainer = imageContainer;
		_description = description;
		_loopType = loopType;
		_audioPath = audioFile;
	}

	public bool IsPlaying { get { return _clipReference != null && _clipReference.isPlaying; } }

	public void Show() {
		_parent.SetActive(true);
		PlayAnimation();

		AppPlayControl._fieldText = _description;
	}
	
	public void Hide() {
		iTween.Stop(_parent, true);
		_parent.SetActive(false);
		if(_clipReference != null)
			AudioManager.Instance.StopAudio(_clipReference);
	}
	
	public void Play() {
		// Prevents repeated presses from restarting a clip that is still playing.
		if(IsPlaying) return;
		
		if( ! string.IsNullOrEmpty ( _audioPath ) ) {
			// _audioPath is a key that LanguageManager resolves before the audio is loaded from
			// resources.
			_clipReference = AudioManager.Instance.PlayAudioFromResource(LanguageManager.Singleton.GetValue(_audioPath));
		}
	}

	private void PlayAnimation() {
		ResetStartPositions();

		// order animations
		_animations.Sort(delegate(AppPlayAnimation anim1, AppPlayAnimation anim2) {
			if(anim1.Delay - anim2.Delay < 0)
				return -1;
			else if(anim1.Delay == anim2.Delay)
				return 0;
			else
				return 1;
		});
		
		_coroutineObject.StartCoroutine( DoAnimation() ); // delay is called within
	}

	/// <summary>
	/// Delays are measured from Show, so each wait is the difference from the previous group.
	/// Animations within delayStep of the last waited delay fire together. Example: delays 0, 0.5,
	/// 0.5 and 2 fire one at once, wait 0.5, fire two, wait 1.5, then fire the last.
	/// </summary>
	private IEnumerator DoAnimation() {
		float previousDelay = 0;
		float deltaDelay = 0;
		float delayStep = 0.001f;
		
		for (int i = 0; i < _animations.Count; i++) { 
			if(previousDelay + delayStep < _animations[i].Delay ) {
				yield return new WaitForSeconds( _animations[i].Delay - previousDelay);
				previousDelay = _animations[i].Delay;
			}
			DoAnimation(_animations[i]);
		}

		// Little wait to avoid jump on last frame change 
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Restores what AddImage recorded, so a reshown frame replays from its initial layout instead
	/// of where the last tweens left it.
	/// </summary>
	public void ResetStartPositions() {
		foreach(KeyValuePair<int, TransformInfo> pair in _imageStartPositions) {
			GameObject go = GetAnimationImage(pair.Key);
			go.transform.localPosition = pair.Value.Position;
			go.transform.localRotation = pair.Value.Rotation;
			go.transform.localScale = pair.Value.Scale;
			go.GetComponent<tk2dSprite>().color = pair.Value.StartColor;
		}
	}

	private GameObject GetAnimationImage(int index) {
		GameObject go;
		if(_images.TryGetValue(index, out go)) {
			return go;
		}
		return null;
	}

	public void AddImage(int imageid, int animid, Vector3 position, Vector3 rotation, Vector3 scale, Vector4 color) {
		// Images are keyed by animid: a repeated animid is ignored, while one imgid may be cloned
		// under several animids.
		if(_images.ContainsKey(animid)) return;
		GameObject go = _imageContainer.GetImageInstance(imageid);
		// Templates are stored inactive, so the clone must be activated; its visibility then
		// follows the frame's parent.
		go.SetActive(true);

		go.transform.parent = _parent.transform;
		go.transform.localPosition = position;
		go.transform.localEulerAngles = rotation;
		go.transform.localScale = scale;
		go.name = imageid.ToString();
		
		go.GetComponent<tk2dSprite>().color = color;
		
		_images.Add(animid, go);
		_imageStartPositions.Add(animid, new TransformInfo() { Position = go.transform.localPosition,
											   Rotation = go.transform.localRotation, 
											   Scale = go.transform.localScale,
											   StartColor = color } );
	}

	public void AddAnimation(int id, float delay, float time, Vector3? toPosition, Vector3? toRotation, Vector3? toScale, Vector4? toColor) {
		AppPlayAnimation anim = new AppPlayAnimation();
		anim.ID = id;
		anim.Delay = delay;
		anim.Duration = time;
		anim.ToPosition = toPosition;
		anim.ToRotation = toRotation;
		anim.ToScale = toScale;
		anim.ToColor = toColor;
		
		_animations.Add(anim);
	}
	
	/// <summary>
	/// Each present target starts its own linear local-space tween lasting Duration seconds, so
	/// several properties of one image can change together.
	/// </summary>
	private void DoAnimation(AppPlayAnimation anim) {
		GameObject target = GetAnimationImage(anim.ID);
		
		if(anim.ToPosition != null) {
			iTween.MoveTo(target, iTween.Hash("position", anim.ToPosition, "time", anim.Duration, "easetype", iTween.EaseType.linear, "islocal", true));
		}
		
		if(anim.ToRotation != null) {
			iTween.RotateTo(target, iTween.Hash("rotation", anim.ToRotation, "time", anim.Duration, "easetype", iTween.EaseType.linear, "islocal", true));
		}
		 
		if(anim.ToScale != null) {
			iTween.ScaleTo(target, iTween.Hash("scale", anim.ToScale, "time", anim.Duration, "easetype", iTween.EaseType.linear, "islocal", true));
		}
			
		if(anim.ToColor != null) {
			Vector4 v = (Vector4)anim.ToColor;
			_coroutineObject.StartCoroutine(TweenSpriteColor(target.GetComponent<tk2dSprite>(), new Color(v.x, v.y, v.z, v.w), anim.Duration ));
		}
	}
	/// <summary>
	/// percentage falls from 1 toward 0, so Lerp begins at the original color and moves to toColor;
	/// after 1 second of a 2 second tween the color is halfway. A duration of 0 skips the loop, and
	/// the final line sets the target at once.
	/// </summary>
	private IEnumerator TweenSpriteColor(tk2dSprite sprite, Color toColor, float duration) {
		float timeLeft = duration;
		Color fromColor = sprite.color;
		
		while(timeLeft > 0) {
			yield return null;
			
			float percentage = timeLeft/duration;
			sprite.color = Color.Lerp(toColor, fromColor, percentage);
			
			timeLeft -= Time.deltaTime;
		}
		
		sprite.color = toColor;
	}
}
