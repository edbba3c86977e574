/**
 * When loading files from url, 
 * save them to a cache folder, 
 * and then load from the cache if possible to save future traffic.
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System;

namespace Jalvanor.Thylacine.Commons.Managers
{
	/// <summary>
	/// Marked obsolete in favour of SharedCachingManager. Unlike that class, it keeps no record of
	/// downloads in progress, so two calls for the same url and version each start their own
	/// coroutine.
	/// </summary>
	[System.Obsolete("Use SharedCachingManager")]
	public class CachingManager {
		
		// caches files at  Application.temporaryCachePath
		
		#region MonoBehaviour manager instance
		
		static CoroutineInstance _coroutineInstance;
		
		/// <summary>
		/// Private, so the only instance is the one Singleton creates.
		/// </summary>
		private CachingManager () { }     
		
		static CachingManager _singleton = null;
		
		/// <summary>
		/// The first access creates the instance and a GameObject carrying a CoroutineInstance.
		/// That component hosts every coroutine this class starts, because a plain class cannot run
		/// coroutines. DontDestroyOnLoad keeps the host alive across scene loads, so downloads in
		/// progress keep running.
		/// </summary>
		public static CachingManager Singleton {
			get {
				if (_singleton == null) {
					_singleton = new CachingManager ();
					_coroutineInstance = new GameObject ("__CoroutineInstance__").AddComponent<CoroutineInstance> ();
					GameObject.DontDestroyOnLoad (_coroutineInstance.gameObject);
					Debug.Log ("Caching files at " + Application.temporaryCachePath);
				}
				return _singleton;
			}
		}
        #endregion
			
		/// <summary>
		/// Starts a coroutine and returns at once. The result arrives through callBack as the
		/// finished WWW plus the local cache path, or as null plus an empty string when the
		/// download fails. Asset bundles go through Unity's own cache instead of the hashed file
		/// path.
		/// </summary>
		public void LoadFromCacheOrDownload( string url, int version, CachingType cachingType, Action<float> progress, Action<WWW, string> callBack ){
			if(cachingType == CachingType.ASSETBUNDLE){
				_coroutineInstance.StartCoroutine( CoroutineLoadAssetBundleFromCacheOrDownload( url, version, progress, callBack ) );
			}
			else{
				_coroutineInstance.StartCoroutine( CoroutineLoadFromCacheOrDownload( url, version, cachingType, progress, callBack ) );
			}
		}
		
		IEnumerator CoroutineLoadFromCacheOrDownload( string url, int version, CachingType cachingType, Action<float> progress, Action<WWW, string> callBack ){
			bool wwwReturned = false;
			
			string cachePath = GetHashedCachePath(url, version);
			
			// Only a positive version reads the cache. Version 0 always downloads but still writes
			// the file below, and a negative version neither reads nor writes it, although the
			// callback still gets the hashed path.
			if(version > 0){
				using (WWW www = new WWW("file://" + cachePath)) 
				{
					while(!www.isDone){
						if( progress != null )
							progress( www.progress );
						yield return 0;
					}
					yield return www;
					
					// A missing cache file shows up as a WWW error, and control falls through to
					// the network download below.
					if(www.error != null){
						Debug.Log( "Didn't find a file in the cache. Proceeding to download from url.\n"+www.error+"\nfile://" + cachePath );
					}
					else{
						if( progress != null )
							progress( 1 );
						// callBack runs inside the using block, and the WWW is disposed once it
						// returns, so callers must read its data within the callback.
						if( callBack != null )
							callBack( www, cachePath );
						wwwReturned = true;
					}
				}
			}
			
			// Reached on a cache miss, or whenever version is 0 or less.
			if(!wwwReturned){
	            using (WWW www = new WWW(url)) {
					while(!www.isDone){
						if( progress != null )
							progress( www.progress );
						yield return 0;
					}
	                yield return www;
	
	                if( www.error != null ){
						Debug.Log( "Error downloading file :: "+www.error );
						// On failure, nothing is written to the cache.
						if( callBack != null )
							callBack( null, string.Empty );						
					}
	                else{
						if( version >= 0 ){
							switch( cachingType ){
								case CachingType.TEXTURE:
									FileStream file = File.Open(cachePath, FileMode.Create);
									
									BinaryWriter binaryWriter = new BinaryWriter(file);		
									binaryWriter.Write(www.bytes);
							
									file.Close();
									break;
								
								case CachingType.TEXTASSET:
									FileStream fileT = File.Open(cachePath, FileMode.Create);
									
									StreamWriter streamWriter = new StreamWriter(fileT);
									streamWriter.Write(www.text);
									streamWriter.Close();
									
									fileT.Close();
									break;
								
								case CachingType.VIDEO:
									FileStream fileV = File.Open(cachePath, FileMode.Create);
									
									BinaryWriter binaryWriterV = new BinaryWriter(fileV);		
									binaryWriterV.Write(www.bytes);
							
									fileV.Close();
									break;
							
								case CachingType.AUDIO:
									FileStream fileA = File.Open(cachePath, FileMode.Create);
									
									BinaryWriter binaryWriterA = new BinaryWriter(fileA);		
									binaryWriterA.Write(www.bytes);
							
									fileA.Close();
									break;
								
								// Any other type throws inside the coroutine after a successful
								// download, so the callback is not reached.
								default:
									throw new Exception("Trying to save unknown file type.");
							}
						}
						if( progress != null )
							progress( 1 );
						if( callBack != null )
							callBack( www, cachePath );
					}
	            }
			}
		}

		/// <summary>
		/// Relies on Unity's asset bundle cache keyed by url and version, so nothing is written to
		/// the hashed path and the callback's path is always empty.
		/// </summary>
		IEnumerator CoroutineLoadAssetBundleFromCacheOrDownload(string url, int version, Action<float> progress, Action<WWW, string> callBack){
			
			while(!Caching.ready){ // wait until webbplayer cache is ready
				yield return null;
			}
			
			using (WWW www = WWW.LoadFromCacheOrDownload(url, version)) 
			{	
				while(!www.isDone){
					if( progress != null )
						progress( www.progress );
					yield return 0;
				}
				
				yield return www;
				
				if(www.error != null){
					if( callBack != null )
						callBack( null, string.Empty );
				}
				else{
					if( progress != null )
						progress( 1 );
					if( callBack != null )
						callBack( www, string.Empty );
				}
			}
		}
		
		
		
		
		/// <summary>
		/// Returns the SHA-1 of the string as 40 lowercase hex characters, two for each of the 20
		/// bytes, using the platform's default encoding. A null input hashes like the empty string.
		/// </summary>
		string GetHashString(string s){
		    //bring the input string into a byte array
		    byte[] buffer = System.Text.Encoding.Default.GetBytes(s??string.Empty);
			buffer = SHA1.Create().ComputeHash(buffer);
		
		    StringBuilder sb = new StringBuilder(50);
		    for(int i = 0, l = buffer.Length; i < l; i++)
		        sb.Append(buffer[i].ToString("x2"));
		
		    return sb.ToString();
		}

	    public string GetHashedCachePath( string url, int version ){
			return Application.temporaryCachePath + "/" + GetHashString( url + version ) + Path.GetExtension(url);
	    }
		
		/// <summary>
		/// The argument is a full file path, such as one returned by GetHashedCachePath.
		/// </summary>
		public bool DoesFileExistInCache( string hash ){
			return File.Exists( hash );
		}
		
		public bool DoesFileExistInCache( string url, int version ){
			return DoesFileExistInCache( GetHashedCachePath(url, version) );
		}
		
		public CoroutineInstance CoroutineInstance {
			get { return _coroutineInstance; }
		}
    }
	 
	/// <summary>
	/// Empty component whose only job is to host the coroutines started by CachingManager.
	/// </summary>
	public class CoroutineInstance : MonoBehaviour {}
}
