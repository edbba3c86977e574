/*
 * Lays out and drives one list entry: a background, an optional icon and a localized label. Setup
 * sizes the background to the wrapped label text and returns its height. A tap resolves Link
 * through localization, either playing a movie (cached, downloaded or streamed) or calling a named
 * method on InfoSingleton's extension.
 */
using Jalvanor.Thylacine.Commons.View;
using Jalvanor.Thylacine.Commons.Managers;
using System.Collections;
using UnityEngine;

public class InstItem : MonoBehaviour {
	public tk2dSprite _back;
	public tk2dSprite _icon;
	public LocalizedLabel _label;
	
	public string Name {
		get {
			return _label.Key;
		}
		// Setting the name also renames the GameObject and reapplies the item font.
		set {
			gameObject.name = value;
			_label.Key  = value;
			InfoSingleton.Instance._fntItemText.UpdateLabel(_label.Label);
		} 
	}
	
	public string Link { get; set; }
	
	/// <summary>
	/// With _contentWidth 1.4 and a 0.06 margin, the icon sits at x 0.64 and the label at -0.64.
	/// The wrap width is 1.28 minus the icon's width, converted to font texels.
	/// </summary>
	public float Setup(string n, string l, bool showIcon) {
		Name = n;
		Link = l;
		UpdateColors();
	
		float offset = 0.06f;
		float width = InfoSingleton.Instance._contentWidth;
		Vector3 labelPosition = new Vector3((width / 2) - offset, 0, -0.1f);
		float internalWidth = width - offset * 2;
		
		if(showIcon) {
			_icon.transform.localPosition = labelPosition;
			internalWidth -= _icon.GetBounds().size.x;
		} else {
			_icon.gameObject.SetActive(false);
		}
		
		
		labelPosition.x *= -1;
		_label.transform.localPosition = labelPosition;
		
		_label.Label.wordWrapWidth = (int)(internalWidth / _label.Label.font.texelSize.x);
		float height = _label.Label.GetEstimatedMeshBoundsForString(_label.Text).size.y;
		_back.transform.localScale = new Vector3(width, height, 1);
		return height;
	}
	
	public void UpdateColors() {
		InternalUpdateColors(transform);
		_back.color = InfoSingleton.Instance._colItem;
	}
	
	/// <summary>
	/// Recurses through all descendants, giving text and sprites the item text color. The
	/// background is reset afterwards in UpdateColors.
	/// </summary>
	private void InternalUpdateColors(Transform t) {
		for (int i = 0; i < t.childCount; i++) {
			Transform trans = t.GetChild(i);
			
			tk2dTextMesh mesh = trans.GetComponent<tk2dTextMesh>();
			if(mesh) {
				mesh.color = InfoSingleton.Instance._colItemText;
			}
			
			tk2dSprite sprite = trans.GetComponent<tk2dSprite>();
			if(sprite) {
				sprite.color = InfoSingleton.Instance._colItemText;
			}
			
			InternalUpdateColors(trans);
			
		}
	}
	
	/// <summary>
	/// A Link whose value ends in ".mp4" is swapped for its "www" variant. Any non-movie Link is
	/// treated as a method name for the extension.
	/// </summary>
	public void RunAction() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		string link = LanguageManager.Singleton.GetValue(Link);
		if(LanguageManager.Singleton.GetValue(Link).EndsWith(".mp4")) {
			link = LanguageManager.Singleton.GetValue(Link + "www");
		}
		if(link.EndsWith(".mp4")) {
			print("playMovie: " + link);
			PlayMovieFromCacheOrStreamIt(Link + "www");
		} else {
			print("Invoke: " + Link);
			InfoSingleton.Instance.InvokeExtension(Link);
		}
	}

	public void PlayMovie(string mov) {
		PlayMovie(mov, 0f, 0f, 0f, true);
	}
	/// <summary>
	/// Goes online only with Wi-Fi and a locale other than "en_gb" or "en"; otherwise it plays the
	/// local value, and only if it ends in ".mp4".
	/// </summary>
	public void PlayMovie(string mov, float r, float g, float b, bool full) {
		if(HasInternet && LanguageManager.Singleton.DefaultLocale != "en_gb" && LanguageManager.Singleton.DefaultLocale != "en") {
			StartCoroutine(PlayWebMovie(mov, new Color(r, g, b), full));
		} else {
			var lnk = LanguageManager.Singleton.GetValue(mov);
			if(lnk.EndsWith(".mp4")) {
				print("playMovie_ext - local: " + lnk);
				var cm = FullScreenMovieControlMode.Minimal;
				if(full) {
					cm = FullScreenMovieControlMode.Full;
				}
				Handheld.PlayFullScreenMovie(lnk, new Color(r, g, b), cm, FullScreenMovieScalingMode.AspectFill);
			}
		}
	}
	/// <summary>
	/// Fetches the "www" URL in full first. On an error it falls back to the local value of mov; on
	/// success it plays the URL itself.
	/// </summary>
	public IEnumerator PlayWebMovie(string mov, Color col, bool full) {
		var lnk = LanguageManager.Singleton.GetValue(mov + "www");
		WWW www = new WWW(lnk);
		yield return www;
		if(string.IsNullOrEmpty(www.error)) {
			
		} else {
			lnk = LanguageManager.Singleton.GetValue(mov);
			Debug.Log("file not found: playing local movie");
		}
		
		if(lnk.EndsWith(".mp4")) {
			print("playMovie_ext - web: " + lnk);
			var cm = FullScreenMovieControlMode.Minimal;
			if(full) {
				cm = FullScreenMovieControlMode.Full;
			}
			Handheld.PlayFullScreenMovie(lnk, col, cm, FullScreenMovieScalingMode.AspectFill);
		}
		
		yield return null;
	}
	
	public void PlayMovieFromCacheOrStreamIt(string mov) {
		string path = LanguageManager.Singleton.GetValue(mov);
		// On Android or on a cache hit, it plays through CachingManager. Otherwise it streams the
		// path directly.
		if(CachingManager.Singleton.DoesFileExistInCache(path, 1) || Application.platform == RuntimePlatform.Android) {
			print("play movie from cache - " + path);
			CachingManager.Singleton.LoadFromCacheOrDownload(path, 1, CachingType.VIDEO, DownloadUpdate, DownloadComplete);
		} else {
			print("stream movie - " + path);
			var cm = FullScreenMovieControlMode.Full;
			Handheld.PlayFullScreenMovie(path, Color.black, cm, FullScreenMovieScalingMode.AspectFill);
		}
	}
	
	public void DownloadUpdate(float progress) {
	}
	/// <summary>
	/// Receives the cached file's local path in name and plays it as a file URL.
	/// </summary>
	public void DownloadComplete(WWW www, string name) {
		FullScreenMovieControlMode cm = FullScreenMovieControlMode.Full;
		Handheld.PlayFullScreenMovie("file://" + name, Color.black, cm, FullScreenMovieScalingMode.AspectFill);
		
	}
	public bool HasInternet {
		get {
			return (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork);
		}
	}
}
