using System;
using System.Collections.Generic;
using System.Linq;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Util
{
	/// <summary>
	/// An anchor point of an object's data rectangle; Recursive takes its children in.
	/// </summary>
	[Serializable]
	public class Anchor
	{
		public TextAnchor AnchorPoint;
		public bool Recursive = true;

		public Anchor(TextAnchor anchorPoint)
		{
			AnchorPoint = anchorPoint;
		}
	}

	/// <summary>
	/// An anchor point of another object's data rectangle, moved by an offset in units.
	/// </summary>
	[Serializable]
	public class OtherAnchor : Anchor
	{
		public GameObject GameObject;
		public Vector2 Offset;

		public OtherAnchor(GameObject gameObject, TextAnchor anchorPoint) : this(gameObject, anchorPoint, Vector2.zero)
		{
		}

		public OtherAnchor(GameObject gameObject, TextAnchor anchorPoint, Vector2 offset) : base(anchorPoint)
		{
			GameObject = gameObject;
			Offset = offset;
		}
	}

	public static class GeneralUtil
	{
		/// <summary>
		/// The camera shows 2 * ORTHO_SIZE units over TARGET_HEIGHT pixels; retina images have
		/// twice the pixels.
		/// </summary>
		public static float PixelsToUnits(this float pixels, bool retina = false)
		{
			return pixels * 2f * ResourceManager.ORTHO_SIZE / ResourceManager.TARGET_HEIGHT / (retina ? 2f : 1f);
		}

		public static float UnitsToPixels(float units)
		{
			return units * ResourceManager.TARGET_HEIGHT / (2f * ResourceManager.ORTHO_SIZE);
		}

		/// <summary>
		/// The world rectangle (left, top, right, bottom) of what the object shows, with its
		/// children's, grown by its margins; the object's position where nothing is shown.
		/// </summary>
		public static Vector4 GetDataRect(this GameObject go, bool useChildren = true, bool useMargins = true, bool useInactive = false)
		{
			Renderer[] renderers = useChildren ? go.GetComponentsInChildren<Renderer>(useInactive) : go.GetComponents<Renderer>();
			Bounds[] shown = renderers.Select(r => r.bounds).Where(b => b.size.x > 0 || b.size.y > 0).ToArray();
			Bounds bounds = shown.Length > 0 ? shown[0] : new Bounds(go.transform.position, Vector3.zero);
			foreach (Bounds b in shown)
			{
				bounds.Encapsulate(b);
			}
			Vector4 rect = new Vector4(bounds.min.x, bounds.max.y, bounds.max.x, bounds.min.y);
			GameObjectMargins margins = go.GetComponent<GameObjectMargins>();
			if (useMargins && margins != null)
			{
				rect += new Vector4(-margins.MarginLeft, margins.MarginTop, margins.MarginRight, -margins.MarginBottom);
			}
			return rect;
		}

		static Vector3 AnchorPoint(GameObject go, Anchor anchor)
		{
			Vector4 rect = GetDataRect(go, anchor.Recursive);
			int a = (int)anchor.AnchorPoint;
			return new Vector3(Mathf.Lerp(rect.x, rect.z, (a % 3) / 2f), Mathf.Lerp(rect.y, rect.w, (a / 3) / 2f), go.transform.position.z);
		}

		/// <summary>
		/// Moves go so that its anchor point sits on the point, given in the space's coordinates.
		/// </summary>
		public static void AnchorTo(GameObject go, Anchor anchor, Vector3 point, Transform space)
		{
			Vector3 target = space == null ? point : space.TransformPoint(point);
			MoveAnchor(go, anchor, target);
		}

		/// <summary>
		/// Moves go so that its anchor point sits on the other object's anchor point plus the
		/// offset.
		/// </summary>
		public static void AnchorTo(GameObject go, Anchor anchor, OtherAnchor otherAnchor)
		{
			Vector3 target = AnchorPoint(otherAnchor.GameObject, otherAnchor) + (Vector3)otherAnchor.Offset;
			MoveAnchor(go, anchor, target);
		}

		static void MoveAnchor(GameObject go, Anchor anchor, Vector3 target)
		{
			Vector3 delta = target - AnchorPoint(go, anchor);
			go.transform.position += new Vector3(delta.x, delta.y, 0);
		}

		/// <summary>
		/// The objects whose colliders the main camera's ray through the screen point hits,
		/// nearest first.
		/// </summary>
		public static GameObject[] GetAllPickObjects(Vector2 screenPos)
		{
			Camera cam = Camera.main;
			if (cam == null)
			{
				return new GameObject[0];
			}
			return Physics.RaycastAll(cam.ScreenPointToRay(screenPos)).Select(h => h.collider.gameObject).ToArray();
		}

		public static GameObject GetFirstPickObject(Vector2 screenPos)
		{
			return GetAllPickObjects(screenPos).FirstOrDefault();
		}

		/// <summary>
		/// Takes the mask's layers out of the camera's culling mask.
		/// </summary>
		public static void HideMask(tk2dCamera camera, LayerMask mask)
		{
			camera.ScreenCamera.cullingMask &= ~mask.value;
		}

		public static bool IsNullOrEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool IsNotNullOrEmpty(string s)
		{
			return !string.IsNullOrEmpty(s);
		}

		/// <summary>
		/// The first length characters; with fromEnd, a negative length keeps the last ones.
		/// </summary>
		public static string Clip(this string s, int length, bool fromEnd = false)
		{
			if (s == null)
			{
				return s;
			}
			if (length < 0 && fromEnd)
			{
				return s.Length > -length ? s.Substring(s.Length + length) : s;
			}
			length = Math.Abs(length);
			return s.Length > length ? s.Substring(0, length) : s;
		}

		public static void PushFront<T>(List<T> list, T item)
		{
			list.Insert(0, item);
		}

		public static void PushBack<T>(List<T> list, T item)
		{
			list.Add(item);
		}

		public static T PopBack<T>(this List<T> list)
		{
			T item = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return item;
		}
	}
}
