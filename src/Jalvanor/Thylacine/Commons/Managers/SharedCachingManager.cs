/*
 * Shares downloads between callers. Each url and version maps to one hashed path in
 * temporaryCachePath, and LoadFromCacheOrDownload returns the DownloadObject already registered
 * for that path, or creates, registers and starts a new one. The registry is static, so everyone
 * asking for the same file gets the same object. Within this class, only StopDownload removes an
 * entry, after stopping it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Linq;

namespace Jalvanor.Thylacine.Commons.Managers
{
	public class SharedCachingManager {
		
		// caches files at  Application.temporaryCachePath
		
		#region MonoBehaviour manager instance
		
		static SharedCoroutineInstance _coroutineInstance = null;
		/// <summary>
		/// Keyed by the hashed cache path rather than the url, so one url with two versions gives
		/// two entries.
		/// </summary>
		static Dictionary<string, DownloadObject> _currentDownloads = new Dictionary<string, DownloadObject>();
		SharedCachingManager () { }     
		
		static SharedCachingManager _singleton = null;
		
		public static SharedCachingManager Singleton {
			get {
				if (_singleton == null) {
					_singleton = new SharedCachingManager ();
					_coroutineInstance = new GameObject ("__CoroutineInstance__").AddComponent<SharedCoroutineInstance> ();
					GameObject.DontDestroyOnLoad (_coroutineInstance.gameObject);
					Debug.Log ("Caching files at " + Application.temporaryCachePath);
				}
				return _singleton;
			}
		}
        #endregion
			
		public DownloadObject LoadFromCacheOrDownload( string url, int version, SharedCachingType cachingType ){

			string cachePath = GetHashedCachePath(url, version);
			DownloadObject dObj = null;
			
			// On a miss, TryGetValue leaves dObj null, which selects the create-and-start branch.
			_currentDownloads.TryGetValue(cachePath, out dObj);

			if( dObj == null ){
				dObj = new DownloadObject(url, version, cachingType);
				_currentDownloads.Add(cachePath, dObj);
				dObj.Start();
			}
			
			return dObj;
		}
		
		public void StopDownload( string url, int version ){
			
			string cachePath = GetHashedCachePath(url, version);
			DownloadObject dObj = null;
			
			_currentDownloads.TryGetValue(cachePath, out dObj);
			if(dObj != null){
				dObj.Stop();
			}
			
			// Runs even when no entry was found; Dictionary.Remove then just returns false.
			_currentDownloads.Remove(cachePath);
		}
		
		static string GetHashString(string s){
		    //bring the input string into a byte array
		    byte[] buffer = System.Text.Encoding.Default.GetBytes(s??string.Empty);
			buffer = SHA1.Create().ComputeHash(buffer);
		
		    StringBuilder sb = new StringBuilder(50);
		    for(int i = 0, l = buffer.Length; i < l; i++)
		        sb.Append(buffer[i].ToString("x2"));
		
		    return sb.ToString();
		}

	    /// <summary>
	    /// Static, so paths can be computed without first reading Singleton. Example: version 2
	    /// hashes the url followed by "2".
	    /// </summary>
	    public static string GetHashedCachePath( string url, int version ){
			return Application.temporaryCachePath + "/" + GetHashString( url + version ) + Path.GetExtension(url);
	    }
		
		public static bool DoesFileExistInCache( string hash ){
			return File.Exists( hash );
		}
		
		public static bool DoesFileExistInCache( string url, int version ){
			return DoesFileExistInCache( GetHashedCachePath(url, version) );
		}

		public SharedCoroutineInstance CoroutineInstance {
			get { return _coroutineInstance; }
		}
		
		/// <summary>
		/// Exposes the live dictionary, so changes made by callers affect which downloads are
		/// reused.
		/// </summary>
		public static Dictionary<string, DownloadObject> CurrentDownloads {
			get { return _currentDownloads; }
		}
    }
	 
	/// <summary>
	/// Empty component that only serves as a host for coroutines.
	/// </summary>
	public class SharedCoroutineInstance : MonoBehaviour {}
}
