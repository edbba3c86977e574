/*
 * Checks for an internet connection by opening an asynchronous read on a configurable url, then
 * announces the result through the static OnInternetConnectionChange event. The GameObject is
 * created by a static field initializer, and Singleton adds the component to it and keeps it
 * across scenes. Init sets the url once. ForceOfflineMode makes every later completed check report
 * false, and a new check runs whenever the app resumes from pause.
 */
using System;
using System.Net;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers
{
	public class ConnectivityManager : MonoBehaviour {
		
		private static ConnectivityManager singleton;
		private bool initialized = false;
		private static GameObject connectivityObject = new GameObject("ConnectivityManager");
		private string connectivityUrl = "http://www.google.com/"; 
		private bool hasInternetConnection = false;
		private bool forcedOffline = false;
		
		public static event InternetConnectionChangeDelegate OnInternetConnectionChange;
		public delegate void InternetConnectionChangeDelegate( bool connected );

		public static ConnectivityManager Singleton{
			get{
				if(singleton == null){
					// This is null only if that object has been destroyed, and then no instance is
					// made.
					if( connectivityObject == null ){
						return null;
					}
					singleton = connectivityObject.AddComponent<ConnectivityManager>();
					DontDestroyOnLoad(connectivityObject);
				}
				return singleton;
			}
		}

		public void Init( string url ){
			Debug.Log("connectivityUrl: " + url);
			// Only the first call sets the url; later calls are logged and otherwise ignored.
			if(!initialized){
				connectivityUrl = url;
				initialized = true;
			}
		}
		
		public void CheckForInternetConnectionAsync(){
			if(!initialized){
				Debug.LogWarning("ConnectivityManager: connectivityManager is not initialized. Using default connectivityUrl: " + connectivityUrl );
			}

			try {
				WebClient webClient = new WebClient();
				webClient.OpenReadCompleted += new OpenReadCompletedEventHandler( InternetConnectionReadComplete );
				webClient.OpenReadAsync(new Uri( connectivityUrl ));
			}
			catch {
				Debug.LogError ("ConnectivityManager: CheckForInternetConnectionAsync failed");
				// A request that cannot even be started is reported to listeners as offline.
				if( OnInternetConnectionChange != null ){
					OnInternetConnectionChange( false );
				}
			}
		}
		
		/// <summary>
		/// Raises no event itself; it takes effect when the next check completes.
		/// </summary>
		public void ForceOfflineMode(){
			hasInternetConnection = false;
			forcedOffline = true;
		}
		
		/// <summary>
		/// Only whether the open succeeded is used, and forced offline overrides a success.
		/// </summary>
		void InternetConnectionReadComplete( object sender, OpenReadCompletedEventArgs args ){
			((WebClient)sender).OpenReadCompleted -= new OpenReadCompletedEventHandler( InternetConnectionReadComplete );
			if( args.Error == null && !forcedOffline ){
				hasInternetConnection = true;
			}
			else{
				hasInternetConnection = false;
			}
			
			if( OnInternetConnectionChange != null )
				OnInternetConnectionChange( hasInternetConnection );
		}
		
		public bool HasInternetConnection{
			get{ return hasInternetConnection; }
		}
		
		public bool ForcedOffline{
			get{ return forcedOffline; }
		}
		
		void OnApplicationPause( bool pause ){
			if( !pause ){
				CheckForInternetConnectionAsync();
			}
		}
		
	}
}
