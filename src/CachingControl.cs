/*
 * Shows a screen for downloading and caching a set of movies, choosing between a movie list, a
 * download button and a no-internet popup. CheckConnection calls DetermineView every three
 * seconds, which picks the view, places the download button under the lowest InstItem and recolors
 * the controls. The movie paths are read from numbered localization keys until the first missing
 * one. DownloadAllMovies requests each path through CachingManager and counts the requests. Each
 * DownloadComplete callback lowers that count and refreshes the items, and when it reaches zero
 * the button gets its label back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;

public class CachingControl : MonoBehaviour {
	public GameObject NoInternetPopup;
	public GameObject DownloadButton;
	public GameObject MovieParent;
	/// <summary>
	/// Cache version for every cache check and download here; InstItem passes a literal 1, so the
	/// two must agree or cached files are not found.
	/// </summary>
	const int sMovieVersion = 1;
	
	/// <summary>
	/// Recolored from InfoSingleton on every DetermineView pass, so colors set in the editor are
	/// overwritten.
	/// </summary>
	public tk2dBaseSprite[] baseColor;
	public tk2dBaseSprite[] accentColor;
	public tk2dBaseSprite[] baseTextColor;
	public tk2dBaseSprite[] accentTextColor;
	public tk2dTextMesh[] TKbaseTextColor;
	public tk2dTextMesh[] TKaccentTextColor;
	public TMPro.TextMeshPro[] TMbaseTextColor;
	public TMPro.TextMeshPro[] TMaccentTextColor;
	
	/// <summary>
	/// Raised once per request in DownloadAllMovies and lowered in DownloadComplete; at zero or
	/// below, loading ends.
	/// </summary>
	int RemainingMovies = 0;
	/// <summary>
	/// Original button label key, saved before "instDling" replaces it, so StopLoadProgress can put
	/// it back.
	/// </summary>
	string downloadKey;

	/// <summary>
	/// Waits one frame, then starts the polling loop, which runs for as long as this component's
	/// coroutines run.
	/// </summary>
	protected IEnumerator Start() {
		yield return null;
		StartCoroutine(CheckConnection());
	}

	/// <summary>
	/// Fully cached wins over connectivity: the movies show without the button even offline. With
	/// Wi-Fi but no cache, the button is added. With neither, only the popup shows.
	/// </summary>
	public void DetermineView() {
		if (HasCached) {
			NoInternetPopup.SetActive(false);
			DownloadButton.SetActive(false);
			MovieParent.SetActive(true);
		}
		else if (HasInternet) {
			NoInternetPopup.SetActive(false);
			DownloadButton.SetActive(true);
			MovieParent.SetActive(true);
		}
		else {
			NoInternetPopup.SetActive(true);
			DownloadButton.SetActive(false);
			MovieParent.SetActive(false);
		}


			// Finds the InstItem with the lowest y and moves the button DownloadBtnOffset below
			// it, keeping the button's own x and z. With no items, y stays at float.MaxValue.
			Vector3 min = Vector3.one * float.MaxValue;
			foreach(InstItem ii in FindObjectsOfType<InstItem>()){
				if(ii.transform.position.y<min.y){
					min = ii.transform.position;
				}
			}
			min.x = DownloadButton.transform.position.x;
			min.z = DownloadButton.transform.position.z;
			min.y -=DownloadBtnOffset;
			DownloadButton.transform.position = min;



			foreach(tk2dBaseSprite item in baseColor){
				item.color = InfoSingleton.Instance._colCtrlDeSelected;
			}
			foreach(tk2dBaseSprite item in accentColor){
				item.color = InfoSingleton.Instance._colCtrlSelected;
			}
			foreach(tk2dBaseSprite item in baseTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextSelected;
			}
			foreach(tk2dSprite item in accentTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextDeSelected;
			}
			foreach(tk2dTextMesh item in TKbaseTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextSelected;
			}
			foreach(tk2dTextMesh item in TKaccentTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextDeSelected;
			}
			foreach(TMPro.TextMeshPro item in TMbaseTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextSelected;
			}
			foreach(TMPro.TextMeshPro item in TMaccentTextColor){
				item.color = InfoSingleton.Instance._colCtrlTextDeSelected;
			}


	}
	public float DownloadBtnOffset = 0.2f;
	/// <summary>
	/// Swaps the label to the downloading key and turns off the collider so the button can't be
	/// tapped again. The dot animation runs on the button's own coroutines, which lets
	/// StopLoadProgress end it with StopAllCoroutines.
	/// </summary>
	public void StartLoadProgress() {
		LocalizedButton button = DownloadButton.GetComponentInChildren<LocalizedButton>();
		if(button){
			downloadKey = button.key;
			button.key = "instDling";
			button.collider.enabled = false;
			button.StartCoroutine(DoTheDot(button));
		}else{
			LocalizedTextMeshProButton b = DownloadButton.GetComponentInChildren<LocalizedTextMeshProButton>();
			downloadKey = b.Key;
			b.Key = "instDling";
			b.collider.enabled = false;
			b.StartCoroutine(DoTheDot(b));
		}
		UpdateLoadProgress();
	}
	
	/// <summary>
	/// Undoes StartLoadProgress once every request has ended, so a download that failed can be
	/// tried again.
	/// </summary>
	void StopLoadProgress() {
		LocalizedButton button = DownloadButton.GetComponentInChildren<LocalizedButton>();
		if(button){
			button.StopAllCoroutines();
			button.enabled = true;
			button.GetComponentInChildren<LocalizedLabel>().enabled = true;
			button.UpdateText(downloadKey);
			button.collider.enabled = true;
		}else{
			LocalizedTextMeshProButton b = DownloadButton.GetComponentInChildren<LocalizedTextMeshProButton>();
			b.StopAllCoroutines();
			b.GetComponentInChildren<LocalizedTextMeshPro>().enabled = true;
			b.Key = downloadKey;
			b.collider.enabled = true;
		}
	}
	
	/// <summary>
	/// Items whose Link plus "www" resolves to a listed movie path are dimmed and made untappable
	/// until that file is in the cache.
	/// </summary>
	public void UpdateLoadProgress() {
		foreach(InstItem item in FindObjectsOfType<InstItem>()) {
			string moviepath = LanguageManager.Singleton.GetValue(item.Link + "www");
			if(MoviePaths.Contains(moviepath)) {
				SetItemActive(item, CachingManager.Singleton.DoesFileExistInCache(moviepath, sMovieVersion));
			}
		}
	}

	/// <summary>
	/// Requests every path at once and passes no progress callback; completion is tracked only by
	/// the count.
	/// </summary>
	public void DownloadAllMovies() {
		foreach(string path in MoviePaths) {
			CachingManager.Singleton.LoadFromCacheOrDownload(path, sMovieVersion, CachingType.VIDEO, null, DownloadComplete);
			RemainingMovies++;
		}
		StartLoadProgress();
	}
	
	/// <summary>
	/// Built on first access and kept, so keys added later are not picked up.
	/// </summary>
	List<string> moviePaths = null;
	public List<string> MoviePaths {
		get {
			if(moviePaths == null) {
				moviePaths = CreateMoviePaths();
			}
			return moviePaths;
		}
	}
	
	/// <summary>
	/// Starting at index 1, it stops at the first index whose value is empty or equals its own key.
	/// With values for instMov01www and instMov02www only, it returns two paths.
	/// </summary>
	private List<string> CreateMoviePaths() {
		List<string> paths = new List<string>();
		var index = 1;
		string path = LanguageManager.Singleton.GetValue(KeyForNumber(index));
		while(path != string.Empty && path != KeyForNumber(index)) {
			paths.Add(path);
			index++;
			path = LanguageManager.Singleton.GetValue(KeyForNumber(index));
		}
		return paths;
		
		}
	/// <summary>
	/// Also called per finished file, so UpdateLoadProgress dims or enables items as each download
	/// lands; the last one gives the download button back.
	/// </summary>
	public void DownloadComplete(WWW www, string name) {
		RemainingMovies--;

		UpdateLoadProgress();
		if(RemainingMovies <= 0) {
			StopLoadProgress();
			DetermineView();
		}
	}
	
	public void RetryConnection() {
		DetermineView();
	}
	
	/// <summary>
	/// Alpha 1 with the collider on when active; alpha 0.5 with the collider off otherwise.
	/// </summary>
	private void SetItemActive(InstItem item, bool active) {
		tk2dTextMesh mesh = item.GetComponentInChildren<tk2dTextMesh>();
		if(mesh){
			Color col = mesh.color;
			col.a = active ? 1f : 0.5f;
			item.GetComponentInChildren<tk2dTextMesh>().color = col;
		}else{
			TMPro.TextMeshPro m = item.GetComponentInChildren<TMPro.TextMeshPro>();
			Color col = m.color;
			col.a = active?1f:0.5f;
			item.GetComponentInChildren<TMPro.TextMeshPro>().color = col;

		}
		item.GetComponentInChildren<BoxCollider>().enabled = active;
	}
	
	/// <summary>
	/// Walks the same numbered keys as CreateMoviePaths and returns false at the first file not in
	/// the cache. With no keys at all it returns true.
	/// </summary>
	public bool HasCached {
		get {
			int index = 1;
			string path = LanguageManager.Singleton.GetValue(KeyForNumber(index));
			while(path != string.Empty && path != KeyForNumber(index)) {
				if(!CachingManager.Singleton.DoesFileExistInCache(path, sMovieVersion)) {
					return false;
				}
				index++;
				path = LanguageManager.Singleton.GetValue(KeyForNumber(index));
			}
			return true;
		}
	}

	IEnumerator CheckConnection() {
		while(true) {
			DetermineView();
			yield return new WaitForSeconds(3f);
		}
	}

	
	/// <summary>
	/// Every second the label shows the base text with 0, 1, 2, 3, then 0 dots again. maxChars is
	/// raised so the dots fit.
	/// </summary>
	private IEnumerator DoTheDot(LocalizedButton button) {
		button.enabled = false;
		button.GetComponentInChildren<LocalizedLabel>().enabled = false;
		string baseValue = LanguageManager.Singleton.GetValue(button.key);
		button.label.maxChars = baseValue.Length + 4;
		int counter = 0;
		while(true){
			string dots = string.Empty;
			for (int j = 0; j < counter; j++) {
				dots += ".";
			}
			button.label.text = baseValue + dots;
			counter = (++counter) % 4;
			yield return new WaitForSeconds(1);
		}
	}
	private IEnumerator DoTheDot(LocalizedTextMeshProButton button) {
		button.enabled = false;
		button.GetComponentInChildren<LocalizedTextMeshPro>().enabled = false;
		string baseValue = LanguageManager.Singleton.GetValue(button.Key);
		int counter = 0;
		while(true){
			string dots = string.Empty;
			for (int j = 0; j < counter; j++) {
				dots += ".";
			}
			button.TextMesh.text = baseValue + dots;
			counter = (++counter) % 4;
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Pads single digits with a zero: 3 gives "instMov03www", 12 gives "instMov12www".
	/// </summary>
	private static string KeyForNumber(int number) {
		string key = "instMov";
		if(number <= 9) {
			key += "0";
		}
		key += number.ToString();
		key += "www";
		return key;
	}

	/// <summary>
	/// Only Wi-Fi counts as internet; a carrier data connection reads as none.
	/// </summary>
	public bool HasInternet {
		get {
			return (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork);
		}
	}
}
