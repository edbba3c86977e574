/*
 * Lays out a grid of selectable buttons, one cloned from a hidden template for each entry of
 * _names, and tracks which one is selected. _names and _buttons are kept index-aligned: adding,
 * removing and rebuilding change both, then RepositionButtons resizes the background sprite and
 * places each button by row and column. A click sets SelectedItem, which goes through
 * SelectedItemId to save the index under _saveKey, refresh every button's Selected flag and raise
 * OnSelectedItemChange.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
	public class SelectionGrid : MonoBehaviour
	{
		[HideInInspector]
		[SerializeField]
		private SelectionGridItem _defaultSelectionGridItem;
		private int rows;
		private tk2dSlicedSprite _background;

		[SerializeField]
		private string _saveKey = string.Empty;
		public List<string> _names = new List<string>();
		[SerializeField]
		[HideInInspector]
		private float horizontalSpacing = 5f;
		[SerializeField]
		[HideInInspector]
		private float verticalSpacing = 5f;
		[HideInInspector]
		[SerializeField]
		private int columns = 2;

		public delegate void SelectedItemChanged(int selectedItem);

		public event SelectedItemChanged OnSelectedItemChange;

		private List<SelectionGridItem> _buttons = new List<SelectionGridItem>();
		/// <summary>
		/// -1 means nothing is selected; any index outside _buttons makes SelectedItem return null.
		/// </summary>
		private int _selectedItem = -1;

		// Use this for initialization
		private void Awake()
		{
			// The template stays hidden; each clone is activated on its own in MakeButtonList and
			// AddItem.
			_defaultSelectionGridItem.gameObject.SetActive(false);
			MakeButtonList();
			RepositionButtons();

			// Restores a saved selection only if nothing set the index earlier; the setter also
			// saves it and raises the event.
			if (SelectedItemId < 0)
			{
				SelectedItemId = PlayerPrefs.GetInt(_saveKey, -1);
			}

			// Needed when the setter above is skipped, so the buttons still reflect the existing
			// index.
			for (int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].Selected = _selectedItem == i;
			}
		}


		/// <summary>
		/// Destroys every button, then builds them again from the names list.
		/// </summary>
		public void RemakeButtonList()
		{
			for (int i = 0; i < _buttons.Count; ++i)
			{
				Destroy(_buttons[i].gameObject);
			}
			_buttons.Clear();

			MakeButtonList();
			RepositionButtons();
		}

		private void MakeButtonList()
		{
			// Appends to _buttons without clearing it, so a rebuild must clear first, as
			// RemakeButtonList does.
			foreach (string name in _names)
			{
				GameObject button = Instantiate(_defaultSelectionGridItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
				button.SetActive(true);
				SelectionGridItem script = button.GetComponent<SelectionGridItem>();
				script.SelectionGrid = this;

				_buttons.Add(script);

				button.transform.parent = transform;

				LocalizedTextMeshProButton item = button.GetComponent<LocalizedTextMeshProButton>();
				item.Key = name;
			}
		}

		public void AddItem(string s)
		{
			_names.Add(s);

			GameObject button = Instantiate(_defaultSelectionGridItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			button.SetActive(true);
			SelectionGridItem script = button.GetComponent<SelectionGridItem>();
			script.SelectionGrid = this;

			_buttons.Add(script);

			button.transform.parent = transform;

			LocalizedTextMeshProButton item = button.GetComponent<LocalizedTextMeshProButton>();
			item.Key = s;

			RepositionButtons();
		}

		public bool RemoveItem(SelectionGridItem sgi)
		{
			// IndexOf gives -1 for an item not in this grid, which RemoveItem(int) rejects by
			// returning false.
			int index = _buttons.IndexOf(sgi);
			return RemoveItem(index);
		}

		public bool RemoveItem(string s)
		{
			int index = _names.IndexOf(s);
			return RemoveItem(index);
		}

		public bool RemoveItem(int index)
		{
			if (index >= 0 && index < _buttons.Count)
			{
				_names.RemoveAt(index);

				Destroy(_buttons[index].gameObject);
				_buttons.RemoveAt(index);

				RepositionButtons();
				return true;
			}
			return false;
		}

		private void RepositionButtons()
		{
			if (_defaultSelectionGridItem == null || _defaultSelectionGridItem.GetComponent<tk2dSlicedSprite>() == null)
			{
				return;
			}

			// Rows round up: 5 names in 2 columns give 3 rows.
			rows = Mathf.CeilToInt(1f * _names.Count / columns);

			float itemHeight = _defaultSelectionGridItem.GetComponent<tk2dSlicedSprite>().dimensions.y;
			_background = GetComponent<tk2dSlicedSprite>();
			Vector2 vec = _background.dimensions;
			// The background height fits the rows plus spacing above, between and below them: 3
			// rows of 40 with spacing 5 give 3*40 + 4*5 = 140.
			vec.y = rows * itemHeight + (rows + 1) * verticalSpacing;
			_background.dimensions = vec;
			// anchorX and anchorY are the fraction of the background's width and height that lies
			// left of and above its pivot; right and lower anchors keep the default of 1.
			float anchorX = 1f;
			float anchorY = 1f;
			switch (_background.anchor)
			{
			case tk2dBaseSprite.Anchor.LowerLeft:
			case tk2dBaseSprite.Anchor.MiddleLeft:
			case tk2dBaseSprite.Anchor.UpperLeft:
				anchorX = 0;
				break;
			case tk2dBaseSprite.Anchor.LowerCenter:
			case tk2dBaseSprite.Anchor.MiddleCenter:
			case tk2dBaseSprite.Anchor.UpperCenter:
				anchorX = 0.5f;
				break;
			}

			switch (_background.anchor)
			{
			case tk2dBaseSprite.Anchor.UpperLeft:
			case tk2dBaseSprite.Anchor.UpperCenter:
			case tk2dBaseSprite.Anchor.UpperRight:
				anchorY = 0;
				break;
			case tk2dBaseSprite.Anchor.MiddleLeft:
			case tk2dBaseSprite.Anchor.MiddleCenter:
			case tk2dBaseSprite.Anchor.MiddleRight:
				anchorY = 0.5f;
				break;
			}

			for (int r = 0, i = 0; r <= rows && i < _buttons.Count; ++r)
			{
				for (int c = 0; c < columns && i < _buttons.Count; ++c, ++i)
				{
					Vector2 localSize = _buttons[i].GetComponent<tk2dSlicedSprite>().dimensions;
					// Every button gets the same width: (200 - 3*5) / 2 = 92.5 for a 200-wide
					// background in 2 columns.
					localSize.x = (_background.dimensions.x - (columns + 1) * horizontalSpacing) / columns;
					_buttons[i].GetComponent<tk2dSlicedSprite>().dimensions = localSize;
					// Offset of the cell centre from the left edge, shifted by the anchor; in that
					// example, column 1 with a left anchor lands at 10 + 92.5 + 46.25 = 148.75
					// pixels.
					float x = GeneralUtil.PixelsToUnits((c + 1) * horizontalSpacing + c * localSize.x + localSize.x / 2f - _background.dimensions.x * anchorX);
					// Rows go downward from the top edge, measured with the button's own height,
					// then shift up by the background height times anchorY.
					float y = GeneralUtil.PixelsToUnits((r + 1) * -verticalSpacing - r * localSize.y - localSize.y / 2f + _background.dimensions.y * anchorY);
					_buttons[i].gameObject.transform.localPosition = new Vector3(x, y, -0.1f);
				}
			}
		}

		#region Properties

		public SelectionGridItem SelectedItem
		{
			get
			{
				if (_selectedItem >= 0 && _selectedItem < _buttons.Count)
				{
					return _buttons[_selectedItem];
				}
				return null;
			}
			set
			{
				// A value not in this grid maps to -1, which clears the selection.
				SelectedItemId = _buttons.IndexOf(value);
			}
		}

		public int SelectedItemId
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				// There is no range or change check: the index is saved and the event fires even
				// when the value is unchanged.
				_selectedItem = value;

				if (!_saveKey.IsNullOrEmpty())
				{
					PlayerPrefs.SetInt(_saveKey, _selectedItem);
				}

				for (int i = 0; i < _buttons.Count; i++)
				{
					_buttons[i].Selected = _selectedItem == i;
				}

				if (OnSelectedItemChange != null)
				{
					OnSelectedItemChange(_selectedItem);
				}
			}
		}

		public SelectionGridItem DefaultSelectionGridItem { get { return _defaultSelectionGridItem; } set { _defaultSelectionGridItem = value; } }

		public float HorizontalSpacing
		{
			get { return horizontalSpacing; }
			set
			{
				horizontalSpacing = value;
				RepositionButtons();
			}
		}

		public float VerticalSpacing
		{
			get { return verticalSpacing; }
			set
			{
				verticalSpacing = value;
				RepositionButtons();
			}
		}

		public int Columns
		{
			get { return columns; }
			set
			{
				columns = value;
				RepositionButtons();
			}
		}
		#endregion
	}
}
