/*
 * On/off toggle that slides a knob sprite with iTween and fades the background between an inactive
 * and an active colour. Start reads the state saved under _saveKey and applies it through SetOn or
 * SetOff, which also raise the matching event and save again. Click toggles, but is ignored while
 * a colour fade is running.
 */
using System.Collections;
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
	public class SwitchControl : MonoBehaviour
	{
		public delegate void SwitchEnabled();

		public delegate void SwitchDisabled();

		[SerializeField]
		private tk2dSprite _background;
		[SerializeField]
		private tk2dSprite _switch;

		private float _inactivePosition;

		[SerializeField]
		private LocalizedTextMeshPro _txtOn;
		[SerializeField]
		private LocalizedTextMeshPro _txtOff;

		private bool _isAnimating = false;
		private bool _isOn;

		[SerializeField]
		private string _saveKey = string.Empty;
		[SerializeField]
		private float _time = 0.25f;
		[SerializeField]
		private Color _inactiveColor = Color.red;
		[SerializeField]
		private Color _activeColor = Color.green;

		public event SwitchEnabled OnSwitchEnabled;

		public event SwitchDisabled OnSwitchDisabled;

		// Use this for initialization
		private void Start()
		{
			_background.color = _inactiveColor;

			// The On label takes the inactive background colour, and the Off label takes the
			// active colour.
			_txtOn.TextMeshObj.color = _background.color;
			_txtOff.TextMeshObj.color = _activeColor;

			_inactiveColor = _background.color;

			// The knob's starting local x is the off position, and on is its mirror: off at -30
			// means on at 30.
			_inactivePosition = _switch.transform.localPosition.x;

			GetComponent<tk2dUIItem>().OnClick += Click;

			// Any positive saved int means on; a missing key reads as 0, so the switch starts off.
			if (PlayerPrefs.GetInt(_saveKey, 0) > 0)
			{
				SetOn();
			}
			else
			{
				SetOff();
			}
		}

		private void OnDestroy()
		{
			GetComponent<tk2dUIItem>().OnClick -= Click;
		}

		#region Properties

		public bool IsOn { get { return _isOn; } }

		public tk2dSprite Background { get { return _background; } set { _background = value; } }

		public tk2dSprite Switch { get { return _switch; } set { _switch = value; } }

		public LocalizedTextMeshPro TxtOn { get { return _txtOn; } set { _txtOn = value; } }

		public LocalizedTextMeshPro TxtOff { get { return _txtOff; } set { _txtOff = value; } }

		#endregion

		public void Click()
		{
			// Only ColorTo sets _isAnimating, so clicks during the fade are dropped.
			if (!_isAnimating)
			{
				if (_isOn)
				{
					SetOff();
				}
				else
				{
					SetOn();
				}
			}
		}

		private void SetOn()
		{
			iTween.MoveTo(_switch.gameObject, iTween.Hash("x", -1f * _inactivePosition, "time", _time, "easeType", iTween.EaseType.linear, "islocal", true));
			StartCoroutine(ColorTo(_activeColor, _time));
			_isOn = true;

			if (OnSwitchEnabled != null)
			{
				OnSwitchEnabled();
			}

			if (!_saveKey.IsNullOrEmpty())
			{
				PlayerPrefs.SetInt(_saveKey, 1);
			}
		}

		private void SetOff()
		{
			iTween.MoveTo(_switch.gameObject, iTween.Hash("x", _inactivePosition, "time", _time, "easeType", iTween.EaseType.linear, "islocal", true));
			StartCoroutine(ColorTo(_inactiveColor, _time));
			_isOn = false;

			if (OnSwitchDisabled != null)
			{
				OnSwitchDisabled();
			}

			if (!_saveKey.IsNullOrEmpty())
			{
				PlayerPrefs.SetInt(_saveKey, 0);
			}
		}

		private IEnumerator ColorTo(Color toColor, float time)
		{
			_isAnimating = true;
			float timePassed = 0f;
			Color startColor = _background.color;

			while (timePassed < time)
			{
				Color c = _background.color;
				// Each channel blends by timePassed/time: with time 0.25, after 0.1 s the blend is
				// 0.4.
				c.r = Mathf.Lerp(startColor.r, toColor.r, timePassed / time);
				c.g = Mathf.Lerp(startColor.g, toColor.g, timePassed / time);
				c.b = Mathf.Lerp(startColor.b, toColor.b, timePassed / time);
				c.a = Mathf.Lerp(startColor.a, toColor.a, timePassed / time);
				_background.color = c;

				timePassed += Time.deltaTime;
				yield return null;
			}

			// Snaps to the exact target, since the loop stops before the fraction reaches 1; with
			// time 0 the loop is skipped and this is the only step.
			_background.color = toColor;
			_isAnimating = false;
		}
	}
}
