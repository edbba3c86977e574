using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Util
{
	/// <summary>
	/// Keeps its object anchored to the other object's anchor point.
	/// </summary>
	public class AnchorControl : MonoBehaviour
	{
		public Anchor anchor = new Anchor(TextAnchor.MiddleCenter);
		public OtherAnchor otherAnchor = new OtherAnchor(null, TextAnchor.MiddleCenter);

		void Update()
		{
			if (otherAnchor.GameObject != null)
			{
				GeneralUtil.AnchorTo(gameObject, anchor, otherAnchor);
			}
		}
	}
}
