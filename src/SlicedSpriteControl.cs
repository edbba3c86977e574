/*
 * Each frame, including in the editor, this can resize the object's sliced sprite to a parent
 * sliced sprite minus margins, and move the object to an anchor point on another object's bounds.
 * The margins come from the required GameObjectMargins component fetched in Start, and the bounds
 * come from GeneralUtil.GetDataRect.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Util;

[ExecuteInEditMode]
[RequireComponent(typeof (Jalvanor.Thylacine.Commons.View.GameObjectMargins))]
public class SlicedSpriteControl : MonoBehaviour
{
	public bool _autoWidth;
	public bool _autoHeight;
	public tk2dSlicedSprite _parentSlicedSprite;
	public GameObject _anchorTo;
	private tk2dSlicedSprite _thisSlicedSprite;
	public Jalvanor.Thylacine.Commons.View.GameObjectMargins _margins;
	public Vector3 _offset = Vector3.zero;
	public TextAnchor _anchorPoint = TextAnchor.MiddleCenter;
	public bool _anchorUseChildren = true;
	public bool _anchorUseMargins = true;
	public bool _anchorUseInactiveObjects = true;
	public bool _anchorX = true;
	public bool _anchorY = true;

	// Use this for initialization
	private void Start()
	{
		_thisSlicedSprite = GetComponent<tk2dSlicedSprite>();
		// Replaces any inspector value of _margins with this object's own component.
		_margins = GetComponent<Jalvanor.Thylacine.Commons.View.GameObjectMargins>();
	}

	// Update is called once per frame
	private void Update()
	{
		if (_thisSlicedSprite != null && _parentSlicedSprite != null)
		{
			float widthMargins = 0;
			float heightMargins = 0;

			// Without margins, the sprite matches the parent size exactly.
			if (_margins != null)
			{
				widthMargins = _margins.RawMarginWidth;
				heightMargins = _margins.RawMarginHeight;
			}

			// Each axis follows the parent only when its flag is set; the other keeps its current
			// size. A 300x100 parent with raw margins of 20x10 gives 280x90.
			if (_autoWidth && _autoHeight)
			{
				_thisSlicedSprite.dimensions = new Vector2(_parentSlicedSprite.dimensions.x - widthMargins, _parentSlicedSprite.dimensions.y - heightMargins);
			}
			else if (_autoWidth)
			{
				_thisSlicedSprite.dimensions = new Vector2(_parentSlicedSprite.dimensions.x - widthMargins, _thisSlicedSprite.dimensions.y);
			}
			else if (_autoHeight)
			{
				_thisSlicedSprite.dimensions = new Vector2(_thisSlicedSprite.dimensions.x, _parentSlicedSprite.dimensions.y - heightMargins);
			}
		}

		if (_anchorTo != null)
		{
			Vector4 margins = Vector4.zero;
			if (_margins != null)
			{
				margins = _margins.Margins;
			}

			// The rect is used as x = left, y = top, z = right, w = bottom, and the margins
			// Vector4 the same way.
			Vector4 dataRect = GeneralUtil.GetDataRect(_anchorTo, _anchorUseChildren, _anchorUseMargins, _anchorUseInactiveObjects);
			Vector3 finalPosition = Vector3.zero;
			// Edge anchors pull inward by that side's margin, while centre anchors use the
			// midpoint and ignore margins. An axis whose _anchorX or _anchorY flag is off keeps
			// its current world position.
			switch (_anchorPoint)
			{
			// With rect left 0, right 100 and a left margin of 8, UpperLeft puts x at 8;
			// UpperCenter would give 50.
			case TextAnchor.UpperLeft:
				finalPosition = new Vector3(_anchorX ? dataRect.x + margins.x : transform.position.x, _anchorY ? dataRect.y - margins.y : transform.position.y, transform.position.z);
				break;
			case TextAnchor.UpperCenter:
				finalPosition = new Vector3(_anchorX ? dataRect.x + ((dataRect.z - dataRect.x)/2f) : transform.position.x, _anchorY ? dataRect.y - margins.y : transform.position.y, transform.position.z);
				break;
			case TextAnchor.UpperRight:
				finalPosition = new Vector3(_anchorX ? dataRect.z - margins.z : transform.position.x, _anchorY ? dataRect.y - margins.y : transform.position.y, transform.position.z);
				break;
			case TextAnchor.MiddleLeft:
				finalPosition = new Vector3(_anchorX ? dataRect.x + margins.x : transform.position.x, _anchorY ? dataRect.w + ((dataRect.y - dataRect.w)/2f) : transform.position.y, transform.position.z);
				break;
			case TextAnchor.MiddleCenter:
				finalPosition = new Vector3(_anchorX ? dataRect.x + ((dataRect.z - dataRect.x)/2f) : transform.position.x, _anchorY ? dataRect.w + ((dataRect.y - dataRect.w)/2f) : transform.position.y, transform.position.z);
				break;
			case TextAnchor.MiddleRight:
				finalPosition = new Vector3(_anchorX ? dataRect.z - margins.z : transform.position.x, _anchorY ? dataRect.w + ((dataRect.y - dataRect.w)/2f) : transform.position.y, transform.position.z);
				break;
			case TextAnchor.LowerLeft:
				finalPosition = new Vector3(_anchorX ? dataRect.x + margins.x : transform.position.x, _anchorY ? dataRect.w + margins.w : transform.position.y, transform.position.z);
				break;
			case TextAnchor.LowerCenter:
				finalPosition = new Vector3(_anchorX ? dataRect.x + ((dataRect.z - dataRect.x)/2f) : transform.position.x, _anchorY ? dataRect.w + margins.w : transform.position.y, transform.position.z);
				break;
			case TextAnchor.LowerRight:
				finalPosition = new Vector3(_anchorX ? dataRect.z - margins.z : transform.position.x, _anchorY ? dataRect.w + margins.w : transform.position.y, transform.position.z);
				break;
			default:
				// Values outside the nine TextAnchor members leave the object unmoved.
				return;
			}

			// The offset is added in world space after anchoring, so it applies on every axis,
			// even one that is not anchored.
			finalPosition += _offset;
			transform.position = finalPosition;
		}
	}
}
