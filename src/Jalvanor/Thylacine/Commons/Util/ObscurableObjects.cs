using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Util
{
	/// <summary>
	/// Gives the renderers under its object a render queue, so list items are drawn behind the
	/// scroll view's edge planes.
	/// </summary>
	public class ObscurableObjects : MonoBehaviour
	{
		[SerializeField] private int _renderQueue = 3002;
		[SerializeField] private bool _useSharedMaterial;

		public int RenderQueue { get { return _renderQueue; } set { _renderQueue = value; } }
		public bool UseSharedMaterial { get { return _useSharedMaterial; } set { _useSharedMaterial = value; } }

		public void UpdateRenderers()
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				(_useSharedMaterial ? r.sharedMaterial : r.material).renderQueue = _renderQueue;
			}
		}
	}
}
