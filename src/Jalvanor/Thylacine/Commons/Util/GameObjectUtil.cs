using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Util
{
	public static class GameObjectUtil
	{
		/// <summary>
		/// The first descendant of that name, depth first; null when there is none.
		/// </summary>
		public static GameObject FindChild(GameObject go, string name)
		{
			foreach (Transform child in go.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}
				GameObject found = FindChild(child.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
