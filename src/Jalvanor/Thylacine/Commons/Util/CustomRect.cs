using System;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Util
{
	/// <summary>
	/// A rectangle in units around its object's position: Top, Bottom, Left and Right are offsets
	/// from it.
	/// </summary>
	[Serializable]
	public class CustomRect
	{
		[SerializeField] private Vector2 _center;
		[SerializeField] private Vector2 _size;

		public CustomRect(Vector2 center, Vector2 size)
		{
			_center = center;
			_size = size;
		}

		public static CustomRect One
		{
			get { return new CustomRect(Vector2.zero, Vector2.one); }
		}

		public Vector2 Center { get { return _center; } }
		public float Width { get { return _size.x; } }
		public float Height { get { return _size.y; } }
		public float Top { get { return _center.y + _size.y / 2f; } }
		public float Bottom { get { return _center.y - _size.y / 2f; } }
		public float Left { get { return _center.x - _size.x / 2f; } }
		public float Right { get { return _center.x + _size.x / 2f; } }
	}
}
