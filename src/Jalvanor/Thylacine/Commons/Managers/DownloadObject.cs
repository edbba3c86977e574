using System.Collections;
using System.IO;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers
{
	/// <summary>
	/// One download, shared by SharedCachingManager between all callers of the same url and
	/// version. It runs on the manager's coroutine object and stores the file at the hashed cache
	/// path; a file already there is read instead.
	/// </summary>
	public class DownloadObject
	{
		private string _url;
		private int _version;
		private SharedCachingType _cachingType;
		private Coroutine _routine;

		public DownloadObject(string url, int version, SharedCachingType cachingType)
		{
			_url = url;
			_version = version;
			_cachingType = cachingType;
		}

		public bool IsDone { get; private set; }
		public string Error { get; private set; }
		public WWW Www { get; private set; }

		public string CachePath
		{
			get { return SharedCachingManager.GetHashedCachePath(_url, _version); }
		}

		public void Start()
		{
			_routine = SharedCachingManager.Singleton.CoroutineInstance.StartCoroutine(Download());
		}

		public void Stop()
		{
			if (_routine != null)
			{
				SharedCachingManager.Singleton.CoroutineInstance.StopCoroutine(_routine);
			}
			if (!IsDone)
			{
				Error = "stopped";
				IsDone = true;
			}
		}

		private IEnumerator Download()
		{
			bool cached = File.Exists(CachePath);
			Www = new WWW(cached ? "file://" + CachePath : _url);
			yield return Www;

			Error = Www.error;
			if (Error == null && !cached)
			{
				if (_cachingType == SharedCachingType.TEXTASSET)
				{
					File.WriteAllText(CachePath, Www.text);
				}
				else
				{
					File.WriteAllBytes(CachePath, Www.bytes);
				}
			}
			IsDone = true;
		}
	}
}
