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

		private string CachePath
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
			WWW www = new WWW(cached ? "file://" + CachePath : _url);
			yield return www;

			Error = www.error;
			if (Error == null && !cached)
			{
				if (_cachingType == SharedCachingType.TEXTASSET)
				{
					File.WriteAllText(CachePath, www.text);
				}
				else
				{
					File.WriteAllBytes(CachePath, www.bytes);
				}
			}
			IsDone = true;
		}
	}
}
