/*
 * Hosts the one CoroutineManager on a GameObject that survives scene loads, and drives it by
 * calling its Update every frame. GetManager creates the object and the manager lazily. OnEnable
 * destroys any extra copy of this component, so only one object ticks the manager.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers
{
	public class CoroutineManagerObject : MonoBehaviour
	{
		/// <summary>
		/// A global coroutine manager.
		/// </summary>
		/// 
		/// Usage:
		/// CoroutineManager.Instance.StartRoutine(Routine());
		
		private static GameObject coroutineGameObject;
		
		private static CoroutineManager coroutineManagerInstance;
		
		
		/// <summary>
		/// Retrieves the global instance of the Coroutine manager.
		/// </summary>
		/// <returns>The coroutine manager instance.</returns>
		public static CoroutineManager GetManager()
		{
		    if (coroutineManagerInstance == null)
		    {
				if(coroutineGameObject == null)
				{
				    coroutineGameObject = new GameObject("CoroutineManager");
				    coroutineGameObject.AddComponent (typeof(CoroutineManagerObject));
				}
		        DontDestroyOnLoad(coroutineGameObject);
		        coroutineManagerInstance = new CoroutineManager();
		    }
		
		    return coroutineManagerInstance;
		}
		
		public void OnEnable()
		{
		    // Without this, a second copy would also call Update and step each routine twice a
		    // frame.
		    if (coroutineGameObject != null && coroutineGameObject != gameObject)
		    {
		        Destroy(gameObject);
		    }
		    else
		    {
		        coroutineGameObject = gameObject;
		    }
		}
		
		public void Update()
		{
		    GetManager().Update();
		}
	}
}
