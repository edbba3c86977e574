/*
 * Implements a picker panel that shows and hides by switching its own GameObject on and off, and
 * closes when a tap or click starts outside it. Awake hides the panel and subscribes to the static
 * EasyTouch touch events, and OnDestroy removes them. While the panel is open, a touch start marks
 * whether the panel or its open button was under the touch, and the matching touch up closes the
 * panel unless it was. Init does its setup only once, and every open, close or toggle calls it
 * first.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
    public class PickerViewContainerBase : MonoBehaviour
    {
        [SerializeField]
        protected LocalizedTextMeshProButton _openButton;

        [SerializeField]
        protected string _openButtonDefaultText = string.Empty;

        [SerializeField]
        protected TextAsset _itemsFromFile;

        protected bool _initialized = false;

    /// <summary>
    /// Set by a touch start on the panel or the open button and cleared on every touch up, so it
    /// only covers the current touch.
    /// </summary>
    private bool _startedTouchingInside;

        #region MonoBehaviour

        protected virtual void Awake()
        {
            // Close runs the virtual Init, so a subclass's setup happens here, before the touch
            // handlers are attached.
            Close();

            //Close with a tap or click outside
            EasyTouch.On_TouchStart += HandleOn_TouchStart;
            EasyTouch.On_TouchUp += HandleOn_TouchUp;
        }

        public virtual void Init()
        {
            if (!_initialized)
            {
                Debug.Log("Initializing PickerViewContainerBase");

                _initialized = true;
            }
        }

        protected virtual void OnDestroy()
        {
            EasyTouch.On_TouchStart -= HandleOn_TouchStart;
            EasyTouch.On_TouchUp -= HandleOn_TouchUp;
        }

        void HandleOn_TouchStart(Gesture gesture)
        {
            if (IsOpen)
            {
                var pickObjects = GeneralUtil.GetAllPickObjects(gesture.position);

                foreach(var pickObject in pickObjects)
                {
                    // A hit on the panel's own GameObject or on the open button counts as inside;
                    // when no open button is assigned, only the panel itself counts.
                    if (pickObject == gameObject || (_openButton != null && pickObject == _openButton.gameObject))
                    {
                        _startedTouchingInside = true;
                        return;
                    }
                }
            }
        }

        void HandleOn_TouchUp(Gesture gesture)
        {
            // Also reached while the panel is already closed, where Close just keeps it inactive.
            if (!_startedTouchingInside)
            {
                Close();
            }

            _startedTouchingInside = false;
        }

        #endregion

        #region Public methods

        public virtual void Open()
        {
            Init();

            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            Init();

            gameObject.SetActive(false);
        }

        public virtual void Toggle()
        {
            Init();

            Debug.Log("Trying to toggle " + name + " from state " + gameObject.activeSelf + " to state " + !gameObject.activeSelf);

            gameObject.SetActive(!gameObject.activeSelf);
        }

        #endregion

        #region Getters / Setters

        /// <summary>
        /// Uses activeSelf, so it reports the panel's own flag even when a parent object is
        /// inactive.
        /// </summary>
        public bool IsOpen { get { return gameObject.activeSelf; } }

        public string OpenButtonDefaultText
        {
            get { return _openButtonDefaultText; }
            set { _openButtonDefaultText = value; }
        }

        public LocalizedTextMeshProButton OpenButton
        {
            get { return _openButton; }
            set { _openButton = value; }
        }

        #endregion
    }
}
