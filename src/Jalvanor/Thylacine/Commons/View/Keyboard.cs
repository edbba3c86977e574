/*
 * Drives the platform's touch screen keyboard for one SlicedInputField at a time, through one
 * component on a persistent "Keyboard" object. OpenKeyboard first finishes any active session,
 * then records the options and opens the keyboard. Each frame, Update copies the keyboard text
 * into the field, clipped to the limit, and blinks the field's indicator. Once the keyboard area
 * first becomes known, Update pans the main camera so that the field sits above the keyboard.
 * OnKeyboardDone hands the final text to the field, raises the callback and tweens the camera
 * back.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class Keyboard : MonoBehaviour
    {

        /// <summary>
        /// Null whenever no session is running. Update and CloseKeyboard both check it before use.
        /// </summary>
        private TouchScreenKeyboard _touchScreenKeyboard;
        private SlicedInputField _inputTextField;
        private string _placeholderText = string.Empty;
        private bool _clipping;
        /// <summary>
        /// Read only while _clipping is true.
        /// </summary>
        private int _clipAmount;
        private bool _showingIndicator;

        private Vector3 _cameraPreviousPosition = Vector3.zero;
        /// <summary>
        /// Set when the keyboard area is first seen in a session, so the camera shift is computed
        /// once per session. OnKeyboardDone uses it to decide whether to move the camera back.
        /// </summary>
        private bool _keyboardOpened = false;

        private Keyboard()
        {

        }

        private static Keyboard _instance = null;
        private static GameObject _keyboard = new GameObject("Keyboard");

        /// <summary>
        /// Adds the component to the shared object on first access and marks that object to survive
        /// scene loads. Returns null if the object has been destroyed.
        /// </summary>
        public static Keyboard Singleton {
            get {
                if (_instance == null)
                {
                    if (_keyboard == null)
                    {
                        return null;
                    }
                    _instance = _keyboard.AddComponent<Keyboard>();
                    DontDestroyOnLoad(_keyboard);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised by OnKeyboardDone, after the field has received its final text and
        /// HandleKeyboardClose has run.
        /// </summary>
        public event KeyboardCallback _callback;

        /// <summary>
        /// Non-password overload. The keyboard type stays Default.
        /// </summary>
        public void OpenKeyboard(SlicedInputField textField, string placeholderText, bool clearText = true, int maxCharacters = 0)
        {
            OpenKeyboard(textField, placeholderText, false, clearText, maxCharacters);
        }

        public void OpenKeyboard(SlicedInputField textField, string placeholderText, bool isPassword, bool clearText = true, int maxCharacters = 0, TouchScreenKeyboardType keyType = TouchScreenKeyboardType.Default)
        {
            // An earlier session that is still active is finished first, so its field receives its
            // final text and close notice before it is replaced.
            if (_touchScreenKeyboard != null)
            {
                if (_touchScreenKeyboard.active)
                {
                    OnKeyboardDone();
                }
            }
            this.gameObject.SetActive(true);
            _inputTextField = textField;
            _placeholderText = placeholderText;
            if (clearText)
            {
                _inputTextField.Text = string.Empty;
            }

            // A limit of zero or less means no length limit.
            if (maxCharacters > 0)
            {
                _clipping = true;
                _clipAmount = maxCharacters;
            }
            else
            {
                _clipping = false;
            }

            // The keyboard opens with the field's current text, so when clearText is false,
            // editing continues from the existing content. Autocorrection, multiline and alert are
            // all off.
            _touchScreenKeyboard = TouchScreenKeyboard.Open(_inputTextField.Text, keyType, false, false, isPassword, false, _placeholderText);
        }

        public void CloseKeyboard()
        {
            if (_touchScreenKeyboard != null)
            {
                _touchScreenKeyboard.active = false;
            }
        }

        public void Update()
        {
            // The indicator shows during the second half of each second. For example, at Time.time
            // 3.7, Repeat gives 0.7, so it shows.
            _showingIndicator = (Mathf.Repeat(Time.time, 1f) >= 0.5f);

            if (_touchScreenKeyboard != null)
            {
                // A session ends on done, on cancel, or once the keyboard is no longer active,
                // which includes CloseKeyboard setting active to false.
                if (_touchScreenKeyboard.done || _touchScreenKeyboard.wasCanceled || !_touchScreenKeyboard.active)
                {
                    OnKeyboardDone();
                }
                else
                {
                    // TouchScreenKeyboard.area stays an empty Rect until the keyboard is on
                    // screen, so the camera shift waits until the keyboard's size is known.
                    if (TouchScreenKeyboard.area != default(Rect) && !_keyboardOpened)
                    {
                        _keyboardOpened = true;
                        // The position is saved only when none is kept; OnKeyboardDone clears it
                        // once the camera is sent back, so each opening saves where it then is.
                        if (_cameraPreviousPosition == Vector3.zero)
                        {
                            _cameraPreviousPosition = Camera.main.transform.position;
                        }

                        // Converts the keyboard area from screen pixels to units, measured from
                        // the screen centre. x and z come from its left and right edges. y and w
                        // come from area.y and area.y + height, negated.
                        Vector4 rCAM = new Vector4(Util.GeneralUtil.PixelsToUnits(TouchScreenKeyboard.area.x - Screen.width / 2, AppManager.Retina), Util.GeneralUtil.PixelsToUnits(-(TouchScreenKeyboard.area.y - Screen.height / 2), AppManager.Retina), Util.GeneralUtil.PixelsToUnits(TouchScreenKeyboard.area.x + TouchScreenKeyboard.area.width - Screen.width / 2, AppManager.Retina), Util.GeneralUtil.PixelsToUnits(-(TouchScreenKeyboard.area.y + TouchScreenKeyboard.area.height - Screen.height / 2), AppManager.Retina));

                        Vector4 r = Util.GeneralUtil.GetDataRect(_inputTextField.gameObject, true, false, false);
                        // When r.w lies below rCAM.y, the camera target is the saved y plus the
                        // gap. For example, r.w = -2 and rCAM.y = -1 send the camera to the saved
                        // y minus 1.
                        if (r.w < rCAM.y)
                        {
                            Debug.Log("rCAM :: " + rCAM.ToString("F4"));
                            Debug.Log("r :: " + r.ToString("F4"));
                            Debug.Log("MOVING CAMERA BY :: " + (r.w - rCAM.y));

                            // Stopping running tweens first keeps an earlier camera tween from
                            // competing with this one.
                            iTween.Stop(Camera.main.gameObject);
                            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("y", _cameraPreviousPosition.y + r.w - rCAM.y, "time", 0.3f, "easetype", iTween.EaseType.linear));
                        }
                    }

                    // The cut text is written back into the keyboard, so the platform text also
                    // stops at the limit. With a limit of 8, a 10-character entry keeps its first
                    // 8 characters.
                    if (_clipping && _touchScreenKeyboard.text.Length > _clipAmount)
                    {
                        _touchScreenKeyboard.text = _touchScreenKeyboard.text.Substring(0, _clipAmount);
                    }
                    _inputTextField.ShowingIndicator = _showingIndicator;
                    _inputTextField.Text = _touchScreenKeyboard.text;
                }
            }
        }

        /// <summary>
        /// The session fields are cleared before the callback is raised, so the field and keyboard
        /// references are already null when subscribers run.
        /// </summary>
        private void OnKeyboardDone()
        {
            _inputTextField.ShowingIndicator = false;
            _inputTextField.Text = _touchScreenKeyboard.text;
            _inputTextField.HandleKeyboardClose();
            _inputTextField = null;
            _touchScreenKeyboard = null;
            _placeholderText = string.Empty;

            if (_callback != null)
            {
                _callback();
            }

            if (_keyboardOpened)
            {
                Debug.Log("MOVING CAMERA BACK TO ORIGINAL PLACE :: " + _cameraPreviousPosition.ToString("F4"));

                iTween.Stop(Camera.main.gameObject);
                // Only y is tweened back, and x and z stay where they are.
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash("y", _cameraPreviousPosition.y, "time", 0.3f, "easetype", iTween.EaseType.linear));
                _cameraPreviousPosition = Vector3.zero;
                _keyboardOpened = false;
            }
        }
    }
}
