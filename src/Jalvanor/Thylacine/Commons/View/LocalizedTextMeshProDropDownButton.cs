/*
 * A button that lists other localized buttons below itself when it has two or more, and stands in
 * for its single item when it has one. UpdateItemPositions parents every item under a container
 * and chains their anchors, so each item hangs under the one before. The list opens and closes by
 * tweening the container's y scale between 0 and 1. Taps come from EasyTouch, and while the list
 * is open, Update sizes an optional sliced sprite on the container to the height of its contents.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvanor.Thylacine.Commons.View
{
    public class LocalizedTextMeshProDropDownButton : LocalizedTextMeshProButton
    {
        /// <summary>
        /// Whether the list is shown. HandleOpenClose must run after each change for it to take
        /// effect.
        /// </summary>
        private bool _open = false;

        /// <summary>
        /// Holds the item buttons. Awake creates it if none is assigned.
        /// </summary>
        [SerializeField] protected GameObject _buttonsContainer;

        /// <summary>
        /// Items in display order. UpdateItemPositions must run after this list changes.
        /// </summary>
        public List<LocalizedTextMeshProButton> _data = new List<LocalizedTextMeshProButton>();

        /// <summary>
        /// This button's position, saved while the list is closed. Opening sets z to one less than
        /// the saved value, and closing restores it.
        /// </summary>
        private Vector3 _localposition = Vector3.zero;

        /// <summary>
        /// Length in seconds of the open and close scale tween.
        /// </summary>
        [SerializeField]
        private float time = 0.3f;

        public LocalizedTextMeshProDropDownButton() : base()
        {

        }

        protected override void Awake()
        {
            if (_buttonsContainer == null)
            {
                _buttonsContainer = new GameObject("Buttons container");
                _buttonsContainer.transform.parent = transform;
                // A created container has its middle centre anchored to this button's lower
                // centre.
                Util.GeneralUtil.AnchorTo(_buttonsContainer, new Util.Anchor(TextAnchor.MiddleCenter), new Util.OtherAnchor(gameObject,TextAnchor.LowerCenter));
            }
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // Lays out any items already in _data once the button starts.
            UpdateItemPositions();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EasyTouch.On_SimpleTap += HandleOn_SimpleTap;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EasyTouch.On_SimpleTap -= HandleOn_SimpleTap;
        }

        void HandleOn_SimpleTap(Gesture gesture)
        {
            // A tap on this button toggles the list while it is enabled, and any other tap closes
            // it.
            if (Enabled && Util.GeneralUtil.GetFirstPickObject(gesture.position) == gameObject)
            {
                HandleOnClick();
            }
            else {
                Open = false;
            }
        }

        protected override void Update()
        {
            base.Update();
            if (_open)
            {
                tk2dSlicedSprite container = _buttonsContainer.GetComponent<tk2dSlicedSprite>();
                if (container != null)
                {
                    Vector4 data = Util.GeneralUtil.GetDataRect(_buttonsContainer, true, false, true);
                    // Only the height changes. It is the contents' span, data.y minus data.w,
                    // converted to pixels, so y 1.5 and w -0.5 give UnitsToPixels(2). The width is
                    // kept.
                    container.dimensions = new Vector2(container.dimensions.x,Util.GeneralUtil.UnitsToPixels(data.y - data.w));
                }
            }
        }

        /// <summary>
        /// Every item is re-parented, reset to local (0,0,-0.1) and reset to unit scale. With two
        /// or more items, each needs an AnchorControl: the first item's upper left is anchored to
        /// this button's lower left, and each later item's upper left to the previous item's lower
        /// left.
        /// </summary>
        public virtual void UpdateItemPositions()
        {
            for (int i = 0; i < _data.Count; i++)
            {
                _data[i].transform.parent = _buttonsContainer.transform;
                _data[i].transform.localPosition = new Vector3(0,0,-0.1f);
                _data[i].transform.localScale = Vector3.one;
                if (_data.Count > 1)
                {
                    Util.AnchorControl ac = _data[i].GetComponent<Util.AnchorControl>();
                    if (i == 0)
                    {
                        ac.anchor.Recursive = false;
                        ac.otherAnchor.Recursive = false;
                        ac.otherAnchor.GameObject = gameObject;
                    }
                    else if (i > 0)
                    {
                        ac.otherAnchor.GameObject = _data[i - 1].gameObject;
                    }
                    ac.anchor.AnchorPoint = TextAnchor.UpperLeft;
                    ac.otherAnchor.AnchorPoint = TextAnchor.LowerLeft;
                }
                else if (_data.Count == 1)
                {
                    // With one item, this button takes that item's key, so it shows that item's
                    // text.
                    Key = _data[0].Key;
                }
            }
            // The container is reset to full scale for layout. If the list is closed, it is then
            // squashed to zero height.
            _buttonsContainer.transform.localScale = Vector3.one;
            if (!_open)
            {
                // The position is saved here, while closed, so that closing can undo the forward
                // shift applied while open.
                _localposition = transform.localPosition;
                _buttonsContainer.transform.localScale = new Vector3(1, 0, 1);
            }
        }

        /// <summary>
        /// With one item, a tap forwards a simulated click to that item instead of opening a list.
        /// With no items, a tap does nothing.
        /// </summary>
        private void HandleOnClick()
        {
            if (_data.Count > 1)
            {
                _open = !_open;
                HandleOpenClose();
            }
            else if (_data.Count == 1)
            {
                _data[0].UIItem.SimulateClick();
            }
        }

        private void HandleOpenClose()
        {
            if (Application.isEditor && !Application.isPlaying)
            {
                // Outside play mode in the editor, the scale is set at once and the button's
                // position is not shifted.
                _buttonsContainer.transform.localScale = new Vector3(1,(_open ? 1 : 0),1);
            }
            else {
                iTween.Stop(_buttonsContainer);
                iTween.ScaleTo(_buttonsContainer, iTween.Hash("y", (_open ? 1 : 0), "easetype", iTween.EaseType.linear, "time", time));
                if (_open)
                {
                    // For example, a saved z of 0 becomes -1 while the list is open.
                    transform.localPosition = new Vector3(_localposition.x,_localposition.y,_localposition.z - 1);
                }
                else {
                    transform.localPosition = _localposition;
                }
            }
        }

        public void ClearItems()
        {
            // Destroy takes effect at the end of the frame, so childCount does not drop during
            // this loop.
            for (int i = _buttonsContainer.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(_buttonsContainer.transform.GetChild(i).gameObject);
            }
            _data.Clear();
        }

        public bool Open
        {
            get {
                return _open;
            }
            // HandleOpenClose runs even when the value is unchanged, which every tap elsewhere
            // triggers by setting Open to false.
            set {
                _open = value;
                HandleOpenClose();
            }
        }

        public GameObject ButtonsContainer
        {
            get {
                return _buttonsContainer;
            }
            set {
                // Replacing the container does not move existing items. UpdateItemPositions
                // re-parents them.
                _buttonsContainer = value;
            }
        }

    }
}
