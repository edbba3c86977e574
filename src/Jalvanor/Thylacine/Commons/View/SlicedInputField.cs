/*
 * Text input field drawn with tk2d sprites and a TextMeshPro label that opens the shared Keyboard
 * when the field is released. Three optional sprites show the default, active and disabled looks:
 * OpenKeyboard switches to the active sprite, and HandleKeyboardClose switches back and raises
 * OnKeyboardClosed. All text goes through the Text setter, which clips it to _maxChars, saves it
 * under _saveKey, masks it for password fields and shows or hides the placeholder.
 */
using System.Text;
using TMPro;
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
	/// <summary>
	/// Also runs in the editor, so Awake and Start execute outside Play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class SlicedInputField : MonoBehaviour
	{
		public delegate void KeyboardClosed();

		public delegate void KeyboardOpened();

		// Editor properties
		public TouchScreenKeyboardType keyboardType;
		[SerializeField]
		private bool _isPasswordField;
		[SerializeField]
		private string _saveKey = string.Empty;
		[SerializeField]
		private TextMeshPro _textMesh;
		[SerializeField]
		private LocalizedTextMeshPro _placeholder;
		[SerializeField]
		private tk2dBaseSprite _defaultSprite;
		[SerializeField]
		private tk2dBaseSprite _activeSprite;
		[SerializeField]
		private tk2dBaseSprite _disabledSprite;
		[SerializeField]
		private int _maxChars = 20;
		[SerializeField]
		private int _maxVisibleChars = 20;

		// Private properties
		private tk2dUIItem _uiItem;
		/// <summary>
		/// Appends a '|' to the shown text, but only when Text is next assigned; setting
		/// ShowingIndicator alone does not redraw.
		/// </summary>
		private bool _showingIndicator;
		/// <summary>
		/// True between OpenKeyboard and HandleKeyboardClose; it flips the sign of the
		/// visible-length limit passed to Clip.
		/// </summary>
		private bool _inputting;
		private string _internalString = string.Empty;

		[SerializeField]
		[HideInInspector]
		private bool _enabled = true;
		[SerializeField]
		private string _placeholderText = string.Empty;

		//Events
		public event KeyboardOpened OnKeyboardOpened;

		public event KeyboardClosed OnKeyboardClosed;

		// Use this for initialization
		private void Awake()
		{
			if (_defaultSprite != null)
			{
				_defaultSprite.gameObject.SetActive(true);
			}
		}

		private void Start()
		{
			if (_maxVisibleChars < 0)
			{
				_maxVisibleChars = _maxChars;
			}

			_uiItem = GetComponent<tk2dUIItem>();
			// Opening is tied to the item's OnUp event, which OnDestroy unhooks.
			_uiItem.OnUp += OpenKeyboard;

			if (_activeSprite != null)
			{
				_activeSprite.gameObject.SetActive(false);
			}

			if (_defaultSprite != null)
			{
				_defaultSprite.gameObject.SetActive(_enabled);
			}

			if (_disabledSprite != null)
			{
				_disabledSprite.gameObject.SetActive(!_enabled);
			}

			// A value set before Start wins; otherwise the saved text is loaded. Either way, Text
			// redraws the label and the placeholder.
			if (_internalString.IsNullOrEmpty())
			{
				Text = PlayerPrefs.GetString(_saveKey, string.Empty);
			}
			else
			{
				Text = _internalString;
			}
		}

		private void OnDestroy()
		{
			if (_uiItem != null)
			{
				_uiItem.OnUp -= OpenKeyboard;
			}
		}

		private void OpenKeyboard()
		{
			// A disabled field ignores presses.
			if (_enabled)
			{
				_inputting = true;

				// The placeholder key is passed through LanguageManager, so the keyboard receives
				// the localized text.
				Keyboard.Singleton.OpenKeyboard(this, LanguageManager.Singleton.GetValue(_placeholderText), _isPasswordField, false, _maxChars, keyboardType);

				if (_defaultSprite != null)
				{
					_defaultSprite.gameObject.SetActive(false);
				}
				if (_activeSprite != null)
				{
					_activeSprite.gameObject.SetActive(true);
				}

				if (OnKeyboardOpened != null)
				{
					OnKeyboardOpened();
				}
			}
		}

		private void CloseKeyboard()
		{
			Keyboard.Singleton.CloseKeyboard();
		}

		/// <summary>
		/// Restores the default sprite regardless of Enabled, clears the inputting flag and raises
		/// OnKeyboardClosed.
		/// </summary>
		public void HandleKeyboardClose()
		{
			if (_activeSprite != null)
			{
				_activeSprite.gameObject.SetActive(false);
			}
			if (_defaultSprite != null)
			{
				_defaultSprite.gameObject.SetActive(true);
			}

			_inputting = false;

			if (OnKeyboardClosed != null)
			{
				OnKeyboardClosed();
			}
		}


		public bool Clear()
		{
			// Clears only while a default sprite is set and showing, which it is not while the
			// keyboard is open or the field is disabled; returns whether it cleared.
			if (_defaultSprite != null && _defaultSprite.gameObject.activeSelf)
			{
				Text = string.Empty;
				return true;
			}
			return false;
		}


		#region Editor Properties

		public bool IsPasswordField
		{
			get { return _isPasswordField; }
			set
			{
				_isPasswordField = value;
			}
		}

		public string Text
		{
			get { return _internalString; }
			set
			{
				_internalString = value.Clip(_maxChars);

				if (!_saveKey.IsNullOrEmpty())
				{
					PlayerPrefs.SetString(_saveKey, _internalString);
					// Saved on every assignment, including the one made in Start.
					PlayerPrefs.Save();
				}

				if (_isPasswordField)
				{
					// Masks with one '*' per character, so only the length is shown.
					StringBuilder sb = new StringBuilder(_internalString.Length);
					for (int i = 0; i < _internalString.Length; i++)
					{
						sb.Append('*');
					}

					if (_textMesh != null)
					{
						_textMesh.text = sb.ToString().Clip(_inputting ? -_maxVisibleChars : _maxVisibleChars, true) + (_showingIndicator ? "|" : string.Empty);
					}
				}
				else
				{
					if (_textMesh != null)
					{
						_textMesh.text = _internalString.Clip(_inputting? -_maxVisibleChars : _maxVisibleChars, true) + (_showingIndicator? "|" : string.Empty);
					}
				}

				if (_placeholder != null)
				{
					if (_internalString.IsNullOrEmpty())
					{
						_placeholder.gameObject.SetActive(true);
					}
					else
					{
						_placeholder.gameObject.SetActive(false);
					}
				}
			}
		}

		public TextMeshPro TextMesh { set { _textMesh = value; } }

		public LocalizedTextMeshPro Placeholder { get { return _placeholder; } set { _placeholder = value; } }

		public tk2dBaseSprite DefaultSprite { get { return _defaultSprite; } set { _defaultSprite = value; } }

		public tk2dBaseSprite ActiveSprite { get { return _activeSprite; } set { _activeSprite = value; } }

		public tk2dBaseSprite DisabledSprite { get { return _disabledSprite; } set { _disabledSprite = value; } }

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				// The sprites change only on a real change; the active sprite is then hidden
				// either way, even during input.
				if (_enabled != value)
				{
					_enabled = value;
					if (_defaultSprite != null)
					{
						_defaultSprite.gameObject.SetActive(_enabled);
					}
					if (_activeSprite != null)
					{
						_activeSprite.gameObject.SetActive(false);
					}
					if (_disabledSprite != null)
					{
						_disabledSprite.gameObject.SetActive(!_enabled);
					}
				}
			}
		}

		public string PlaceholderText { get { return _placeholderText; } set { _placeholderText = value; } }

		public bool ShowingIndicator
		{
			get { return _showingIndicator; }
			set { _showingIndicator = value; }
		}
		#endregion
	}
}
