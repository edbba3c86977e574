/*
 * One button of a SelectionGrid: a click hands this item to the grid's SelectedItem setter, and
 * the grid then sets Selected on every item.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
	public class SelectionGridItem : MonoBehaviour
	{
		private tk2dUIItem _uiItem;
		private tk2dBaseSprite _background;

		private SelectionGrid _selectionGrid;
		private bool _selected;

		private LocalizedTextMeshPro _localizedTextMesh;
		private Color _defaultTextColor = Color.white;

		// Use this for initialization
		private void Awake()
		{
			_uiItem = GetComponent<tk2dUIItem>();
			_uiItem.OnClick += HandleOnClick;

			_background = GetComponent<tk2dBaseSprite>();

			_localizedTextMesh = GetComponentInChildren<LocalizedTextMeshPro>();
			// Remembered so that deselecting restores the text's original colour.
			_defaultTextColor = _localizedTextMesh.TextMeshObj.color;
		}


		private void HandleOnClick()
		{
			// SelectionGrid must be assigned first; the grid does this when it clones the button.
			_selectionGrid.SelectedItem = this;
		}

		#region Properties

		public SelectionGrid SelectionGrid { get { return _selectionGrid; } set { _selectionGrid = value; } }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				_selected = value;

				// When selected, the background sprite is hidden and the text takes that sprite's
				// colour.
				if (_selected)
				{
					_background.renderer.enabled = false;
					_localizedTextMesh.TextMeshObj.color = _background.color;
				}
				else
				{
					_background.renderer.enabled = true;
					_localizedTextMesh.TextMeshObj.color = _defaultTextColor;
				}
			}
		}
		#endregion
	}
}
