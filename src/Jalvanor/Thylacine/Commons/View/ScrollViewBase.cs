/*
 * Shows a long list of data items through a small, recycled set of views inside a rectangular
 * window that scrolls vertically or horizontally, with optional wrap-around. EasyTouch events set
 * a speed and a direction. Each frame, Update moves every view by that speed. It parks views that
 * pass the window limits in an inactive pool and spawns views for neighbouring data entries at the
 * opposite end, keeping first and last data indices in step with the live view list. When the
 * first or last view leaves a gap at an edge, motion stops and an iTween bounce on the item
 * container snaps the content back, with the container's offset folded into the views each frame.
 * Changes to the data list rebuild the shown views through ReloadCurrentData, but only after Start
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    /// <summary>
    /// Awake sizes this collider to the window rectangle, so a touch anywhere in the window can
    /// pick this object or one of its children, as HandleOn_TouchStart requires.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class ScrollViewBase : MonoBehaviour
    {
        #region Attributes

        /// <summary>
        /// True lays views top to bottom and moves them along local y; false lays them left to
        /// right and moves them along x. Every layout, spawn, removal and snap branch splits on
        /// this flag.
        /// </summary>
        [SerializeField]
        protected bool _verticalScrollView = true;

        /// <summary>
        /// When true, AddItemFront and AddItemBack wrap data indices past either end of the list
        /// instead of refusing, so the content repeats without end.
        /// </summary>
        [SerializeField]
        protected bool _loopScrollView;

        /// <summary>
        /// Removal limits, as offsets from the window edges. Vertical: the first view is removed
        /// above Top + _maximumLimit while moving up, and the last view below Bottom +
        /// _minimumLimit while moving down. Horizontal: the last view is removed beyond Right +
        /// _maximumLimit while moving right, and the first below Left + _minimumLimit while moving
        /// left. Start and ReloadCurrentData also stop filling at Bottom + _minimumLimit or Right +
        /// _maximumLimit.
        /// </summary>
        [SerializeField]
        protected float _minimumLimit;

        [SerializeField]
        protected float _maximumLimit;

        /// <summary>
        /// Spawn thresholds, as offsets from the window edges. Vertical: front views are added
        /// while the first view is below Top + _maximumSpawn (moving down), and back views while
        /// the last is above Bottom + _minimumSpawn (moving up). Horizontal: back views are added
        /// while the last is left of Right + _maximumSpawn, and front views while the first is
        /// right of Left + _minimumSpawn.
        /// </summary>
        [SerializeField]
        protected float _minimumSpawn;

        [SerializeField]
        protected float _maximumSpawn;

        /// <summary>
        /// Window rectangle in this object's local space. Its centre, size and edges place the
        /// collider, border, obscurers, first views and snap targets. Overshoot and snap checks add
        /// transform.position to these edges, so they can be compared with the world-space
        /// rectangles returned by GetDataRect.
        /// </summary>
        [SerializeField]
        protected Util.CustomRect _scrollView = Util.CustomRect.One;

        [SerializeField]
        protected Color _scrollViewDebugColor = Color.white;

        /// <summary>
        /// Gap between neighbouring views. Each new view is anchored this far from the view it
        /// attaches to.
        /// </summary>
        [SerializeField]
        protected float _itemOffset;

        /// <summary>
        /// All data entries. The live views show a contiguous run from _firstDataIndex to
        /// _lastDataIndex, which may wrap past the end when looping.
        /// </summary>
        protected List<ScrollViewItemData> _itemDataList = new List<ScrollViewItemData>();

        /// <summary>
        /// Live views in display order: index 0 shows _firstDataIndex and the last entry shows
        /// _lastDataIndex. PushFront and PushBack keep this order.
        /// </summary>
        protected List<ScrollViewItemBase> _itemViewList = new List<ScrollViewItemBase>();

        /// <summary>
        /// Parent of every view. Only the snap tween moves it, and both snap callbacks reset it to
        /// the origin after moving its offset into the views. As a result, view local positions
        /// equal positions relative to this object for the limit checks.
        /// </summary>
        private GameObject _itemContainer;

        /// <summary>
        /// Set only when a touch begins on this object or a child. It gates swipe input and
        /// suspends deceleration while the finger is down.
        /// </summary>
        private bool _startedTouchingInside;

        /// <summary>
        /// Recomputed each Update as "speed is not zero after clamping". Any nonzero speed, even
        /// 0.01, runs the movement block.
        /// </summary>
        private bool _scrolling;

        /// <summary>
        /// True from an inside touch until any touch is released. While it is set, a snap cannot
        /// start.
        /// </summary>
        private bool _userIsScrolling;

        /// <summary>
        /// Direction of travel: true moves views toward +y or +x. It signs the translation and
        /// chooses which end is trimmed and which end is refilled.
        /// </summary>
        private bool _scrollingUp;

        /// <summary>
        /// Magnitude only, in units per second. Each Update clamps it between _minimumSpeed and
        /// _maximumSpeed, so deceleration below zero is pulled back up to _minimumSpeed.
        /// </summary>
        private float _speed;

        /// <summary>
        /// Lower clamp for _speed. At zero, deceleration can bring the list to rest and allow a
        /// snap. Any positive value keeps _speed, and so _scrolling, above zero.
        /// </summary>
        public float _minimumSpeed;
        
        public float _deceleration;

        /// <summary>
        /// Set when a gap is found at either end during motion. Together with zero speed and no
        /// touch, it starts the snap tween.
        /// </summary>
        private bool _shouldSnapToStartOrEnd;

        /// <summary>
        /// True while the snap tween runs. During that time Update skips gap detection but still
        /// recycles views as the callbacks move them.
        /// </summary>
        private bool _isSnappingToStartOrEnd;

        /// <summary>
        /// The setter reloads views when it is given true; giving it false only stores the value.
        /// </summary>
        private bool _refreshView = true;

        /// <summary>
        /// Data index of the first live view. Start resets it to 0; ReloadCurrentData keeps it
        /// unless it is now out of range.
        /// </summary>
        private int _firstDataIndex;

        /// <summary>
        /// Data index of the last live view. A value one below _firstDataIndex means no views yet,
        /// so the next AddItemBack lands on _firstDataIndex.
        /// </summary>
        private int _lastDataIndex;

        public Material _obscurerMaterial;

        /// <summary>
        /// Upper clamp for fling speed, in units per second.
        /// </summary>
        public float _maximumSpeed = 10f;

        /// <summary>
        /// When every data entry already has a view and their combined extent is shorter than the
        /// window, Update returns before moving anything, so the list stays put.
        /// </summary>
        public bool _disableScrollIfTooFewElements = true;

        /// <summary>
        /// Applies only when _disableScrollIfTooFewElements is false. For content shorter than the
        /// window, the snap aligns the first view with the start edge instead of aligning the last
        /// view with the end edge.
        /// </summary>
        public bool _snapFirstElementIfTooFewElements = true;

        /// <summary>
        /// When true, Awake builds two masking planes at the window ends, and each spawned view
        /// gets an ObscurableObjects component with render queue 3002, against 3001 for the planes.
        /// </summary>
        [SerializeField]
        protected bool _createObscurers = true;
        #endregion

        #region Native methods

        /// <summary>
        /// Runs before Start adds any views: it creates the container they will be parented to,
        /// fits the collider and an optional child tk2d sliced-sprite border to the window, and
        /// creates the end obscurers.
        /// </summary>
        protected virtual void Awake()
        {
            this._itemContainer = new GameObject("Items container");
            this._itemContainer.transform.parent = gameObject.transform;
            this._itemContainer.transform.localPosition = Vector3.zero;

            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(this._scrollView.Center.x, this._scrollView.Center.y, 0);
            // A thin box covering the window rectangle gives touch picks a hit area across the
            // whole window, including space between views.
            boxCollider.size = new Vector3(this._scrollView.Width, this._scrollView.Height, 0.01f);

            tk2dSlicedSprite border = GetComponentInChildren<tk2dSlicedSprite>();
            if (border != null)
            {
                border.transform.localPosition = new Vector3(this._scrollView.Center.x, this._scrollView.Center.y);
                // The sliced sprite's dimensions take pixels, so the window's unit size is
                // converted first.
                border.dimensions = new Vector2(Util.GeneralUtil.UnitsToPixels(this._scrollView.Width), Util.GeneralUtil.UnitsToPixels(this._scrollView.Height));
            }

            if (this._createObscurers)
            {
                GameObject topObscurer = GameObject.CreatePrimitive(PrimitiveType.Plane);

                // Removes the plane primitive's own collider, so the obscurer has no hit area of
                // its own.
                GameObject.Destroy(topObscurer.collider);

                topObscurer.transform.parent = transform;

                topObscurer.transform.localScale = new Vector3(this._scrollView.Width, 2, 1);

                topObscurer.transform.localPosition = new Vector3(0, 0, -2);
                // Vertical mode anchors this plane's upper-centre at the window Top; horizontal
                // mode anchors its middle-right at the window Right.
                if (this._verticalScrollView)
                {
                    Util.GeneralUtil.AnchorTo(topObscurer, new Util.Anchor(TextAnchor.UpperCenter), new Vector3(0, this._scrollView.Top, 0), this.transform);
                }
                else
                {
                    Util.GeneralUtil.AnchorTo(topObscurer, new Util.Anchor(TextAnchor.MiddleRight), new Vector3(this._scrollView.Right, 0, 0), this.transform);
                }

                topObscurer.renderer.material = this._obscurerMaterial;

                // Queue 3001 is one below the 3002 given to every spawned view. UpdateRenderers
                // applies it to the plane's renderers.
                topObscurer.AddComponent<Util.ObscurableObjects>().RenderQueue = 3001;

                topObscurer.GetComponent<Util.ObscurableObjects>().UpdateRenderers();

                GameObject bottomObscurer = GameObject.CreatePrimitive(PrimitiveType.Plane);

                GameObject.Destroy(bottomObscurer.collider);

                bottomObscurer.transform.parent = transform;

                bottomObscurer.transform.localScale = new Vector3(this._scrollView.Width, 2, 1);

                bottomObscurer.transform.localPosition = new Vector3(0, 0, -2);
                if (this._verticalScrollView)
                {
                    // Mirrors the first plane: lower-centre at the window Bottom when vertical,
                    // middle-left at the window Left when horizontal.
                    Util.GeneralUtil.AnchorTo(bottomObscurer, new Util.Anchor(TextAnchor.LowerCenter), new Vector3(0, this._scrollView.Bottom, 0), this.transform);
                }
                else
                {
                    Util.GeneralUtil.AnchorTo(bottomObscurer, new Util.Anchor(TextAnchor.MiddleLeft), new Vector3(this._scrollView.Left, 0, 0), this.transform);
                }

                bottomObscurer.renderer.material = this._obscurerMaterial;

                bottomObscurer.AddComponent<Util.ObscurableObjects>().RenderQueue = 3001;

                bottomObscurer.GetComponent<Util.ObscurableObjects>().UpdateRenderers();
            }
        }

        /// <summary>
        /// False until Start finishes. Until then, AddItemData and RemoveItemData only edit the
        /// list, and Start's fill loop picks up whatever data is present.
        /// </summary>
        private bool _startPassed;

        /// <summary>
        /// Este es el segundo método de inicialización. En él se agregan las Vistas por primera vez.
        /// </summary>
        protected virtual void Start()
        {
            this._firstDataIndex = 0;
            // Starting the last index at -1 makes the first AddItemBack advance it to 0.
            this._lastDataIndex = -1;

            // Adds at most one view per data entry and stops once the last view's pivot passes the
            // fill limit. Example: with Bottom -5 and _minimumLimit -1, filling stops right after
            // the first view whose local y is below -6.
            for (int i = 0; i < this._itemDataList.Count; ++i)
            {
                this.AddItemBack();

                if (this._verticalScrollView)
                {
                    if (this._itemViewList.Last().transform.localPosition.y < this._scrollView.Bottom + this._minimumLimit)
                    {
                        break;
                    }
                }

                if (!this._verticalScrollView)
                {
                    if (this._itemViewList.Last().transform.localPosition.x > this._scrollView.Right + this._maximumLimit)
                    {
                        break;
                    }
                }
            }

            // Start's views are then pooled and rebuilt from the same first index, keeping the
            // first view's position, and the list is given a tiny speed.
            this.ReloadCurrentData();

            this._startPassed = true;
        }

        protected virtual void OnEnable()
        {
            // Handlers are attached to EasyTouch's static events only while enabled. OnDisable
            // detaches the same five, so a disabled or destroyed view gets no touches and
            // re-enabling does not double-subscribe.
            EasyTouch.On_TouchStart += this.HandleOn_TouchStart;
            EasyTouch.On_TouchUp += this.HandleOn_TouchUp;
            EasyTouch.On_SwipeStart += this.HandleOn_SwipeStart;
            EasyTouch.On_Swipe += this.HandleOn_Swipe;
            EasyTouch.On_SwipeEnd += this.HandleOn_SwipeEnd;
        }

        protected virtual void OnDisable()
        {
            EasyTouch.On_TouchStart -= this.HandleOn_TouchStart;
            EasyTouch.On_TouchUp -= this.HandleOn_TouchUp;
            EasyTouch.On_SwipeStart -= this.HandleOn_SwipeStart;
            EasyTouch.On_Swipe -= this.HandleOn_Swipe;
            EasyTouch.On_SwipeEnd -= this.HandleOn_SwipeEnd;
        }

        protected virtual void OnDestroy()
        {

        }

        /// <summary>
        /// Each frame, in order: return with no views; test for content smaller than the window;
        /// clamp speed; move views; trim and refill both ends; decelerate; detect gaps; then, once
        /// at rest, start a snap.
        /// </summary>
        protected virtual void Update()
        {
            if (this._itemViewList.Count == 0)
            {
                return;
            }
            bool scrollerTooSmall = false;
            if (this._verticalScrollView)
            {
                scrollerTooSmall = Util.GeneralUtil.GetDataRect(this._itemContainer).y - Util.GeneralUtil.GetDataRect(this._itemContainer).w < this._scrollView.Height && this._itemViewList.Count == this._itemDataList.Count;
            }
            else
            {
                scrollerTooSmall = Util.GeneralUtil.GetDataRect(this._itemContainer).z - Util.GeneralUtil.GetDataRect(this._itemContainer).x < this._scrollView.Width && this._itemViewList.Count == this._itemDataList.Count;
            }
            if (this._disableScrollIfTooFewElements && scrollerTooSmall)
            {
                return;
            }

            this._speed = Mathf.Clamp(this._speed, this._minimumSpeed, this._maximumSpeed);

            this._scrolling = this._speed != 0;

            // This block also runs during a snap, when _speed is 0. The translation is then
            // nothing, but the trim and refill loops still follow the views the tween moves.
            if (this._scrolling || this._isSnappingToStartOrEnd)
            {
                for (int i = 0; i < this._itemViewList.Count; ++i)
                {
                    if (this._verticalScrollView)
                    {
                        // Example: speed 4 and deltaTime 0.02 while scrolling up move each view
                        // +0.08 units.
                        this._itemViewList[i].gameObject.transform.Translate(0, (this._scrollingUp ? 1 : -1) * this._speed * Time.deltaTime, 0);
                    }
                    else
                    {
                        this._itemViewList[i].gameObject.transform.Translate((this._scrollingUp ? 1 : -1) * this._speed * Time.deltaTime, 0, 0);
                    }
                }

                if (this._verticalScrollView)
                {
                    // Moving up, views leave past the top: first views above Top + _maximumLimit
                    // are pooled, and the first index steps forward with wrap. Example: Count 5,
                    // index 4 becomes 0.
                    while (this._scrollingUp && this._itemViewList.First().transform.localPosition.y > this._scrollView.Top + this._maximumLimit)
                    {
                        this.RemoveItem(this._itemViewList.First());
                        this._firstDataIndex = (this._firstDataIndex + 1) % this._itemDataList.Count;
                    }

                    // Moving down, front views are added while the first view is below Top +
                    // _maximumSpawn. AddItemFront returns false at data index 0 without looping,
                    // which ends the loop.
                    while (!this._scrollingUp && this._itemViewList.First().transform.localPosition.y < this._scrollView.Top + this._maximumSpawn)
                    {
                        if (this._firstDataIndex >= 0)
                        {
                            bool isNewItemAdded = this.AddItemFront();
                            if (!isNewItemAdded)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Moving down trims the bottom, and the last index steps back with wrap.
                    // Example: Count 5, last 0 gives (5 + 0 − 1) % 5 = 4.
                    while (!this._scrollingUp && this._itemViewList.Last().transform.localPosition.y < this._scrollView.Bottom + this._minimumLimit)
                    {
                        this.RemoveItem(this._itemViewList.Last());
                        this._lastDataIndex = (this._itemDataList.Count + this._lastDataIndex - 1) % this._itemDataList.Count;
                    }

                    // Moving up refills the bottom until the last view is no higher than Bottom +
                    // _minimumSpawn, or until AddItemBack refuses at the data end.
                    while (this._scrollingUp && this._itemViewList.Last().transform.localPosition.y > this._scrollView.Bottom + this._minimumSpawn)
                    {
                        if (this._lastDataIndex <= this._itemDataList.Count - 1)
                        {
                            bool isNewItemAdded = this.AddItemBack();
                            if (!isNewItemAdded)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Horizontal "up" means moving right (+x): the back end is trimmed past Right
                    // + _maximumLimit and the front is refilled. Moving left trims the front below
                    // Left + _minimumLimit and refills the back.
                    while (this._scrollingUp && this._itemViewList.Last().transform.localPosition.x > this._scrollView.Right + this._maximumLimit)
                    {
                        this.RemoveItem(this._itemViewList.Last());
                        this._lastDataIndex = (this._itemDataList.Count + this._lastDataIndex - 1) % this._itemDataList.Count;
                    }

                    while (!this._scrollingUp && this._itemViewList.Last().transform.localPosition.x < this._scrollView.Right + this._maximumSpawn)
                    {
                        if (this._lastDataIndex <= this._itemDataList.Count - 1)
                        {
                            bool isNewItemAdded = this.AddItemBack();
                            if (!isNewItemAdded)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    while (!this._scrollingUp && this._itemViewList.First().transform.localPosition.x < this._scrollView.Left + this._minimumLimit)
                    {
                        this.RemoveItem(this._itemViewList.First());
                        this._firstDataIndex = (this._firstDataIndex + 1) % this._itemDataList.Count;
                    }

                    while (this._scrollingUp && this._itemViewList.First().transform.localPosition.x > this._scrollView.Left + this._minimumSpawn)
                    {
                        if (this._firstDataIndex >= 0)
                        {
                            bool isNewItemAdded = this.AddItemFront();
                            if (!isNewItemAdded)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Friction applies only while no finger is held inside. Example: speed 3,
                // deceleration 6, deltaTime 0.1 gives 2.4 this frame.
                if (!this._startedTouchingInside && this._scrolling)
                {
                    this._speed -= this._deceleration * Time.deltaTime;
                }

                // Runs after the refill loops, so a gap here means no further view could be added
                // at that end. The code treats the rectangle's y as top, w as bottom, x as left
                // and z as right. A first view starting inside the start edge, or a last view
                // ending inside the end edge, zeroes speed and flags a snap.
                if (!this._isSnappingToStartOrEnd)
                {
                    Vector4 firstElem = Util.GeneralUtil.GetDataRect(this._itemViewList.First().gameObject);
                    Vector4 lastElem = Util.GeneralUtil.GetDataRect(this._itemViewList.Last().gameObject);

                    this._shouldSnapToStartOrEnd = false;

                    if (this._verticalScrollView)
                    {
                        if (firstElem.y < this.gameObject.transform.position.y + this._scrollView.Top)
                        {
                            this._speed = 0;
                            this._shouldSnapToStartOrEnd = true;
                        }
                    }

                    if (!this._verticalScrollView)
                    {
                        if (firstElem.x > this.gameObject.transform.position.x + this._scrollView.Left)
                        {
                            this._speed = 0;
                            this._shouldSnapToStartOrEnd = true;
                        }
                    }

                    if (this._verticalScrollView)
                    {
                        if (lastElem.w > this.gameObject.transform.position.y + this._scrollView.Bottom)
                        {
                            this._speed = 0;
                            this._shouldSnapToStartOrEnd = true;
                        }
                    }

                    if (!this._verticalScrollView)
                    {
                        if (lastElem.z < this.gameObject.transform.position.x + this._scrollView.Right)
                        {
                            this._speed = 0;
                            this._shouldSnapToStartOrEnd = true;
                        }
                    }
                }
            }

            // A snap starts only when fully at rest: speed zero after clamping, finger up, a gap
            // flagged and no snap running. Any earlier tween on the container is stopped first.
            if (!this._scrolling && !this._userIsScrolling && this._speed == 0 && this._shouldSnapToStartOrEnd && !this._isSnappingToStartOrEnd)
            {
                Vector4 firstElem = Util.GeneralUtil.GetDataRect(this._itemViewList.First().gameObject);
                Vector4 lastElem = Util.GeneralUtil.GetDataRect(this._itemViewList.Last().gameObject);

                this._isSnappingToStartOrEnd = true;

                iTween.Stop(this._itemContainer);

                // Moves content up so the first view's top meets the window Top. This also fires
                // in the too-small case when the last view ends above Bottom. Example: window top
                // 5 and first top 4.2 give diff 0.801. The extra 0.001 leaves the strict "first
                // top below Top" test false once the view lands.
                if (this._verticalScrollView && (firstElem.y < this.gameObject.transform.position.y + this._scrollView.Top || (scrollerTooSmall && this._snapFirstElementIfTooFewElements && lastElem.w > this.gameObject.transform.position.y + this._scrollView.Bottom)))
                {
                    this._scrollingUp = true;

                    float diff = this.gameObject.transform.position.y + this._scrollView.Top - firstElem.y + 0.001f;

                    iTween.MoveBy(
                    this._itemContainer,
                    iTween.Hash("y", diff,
                        "time", 1f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutBounce,
                        "onupdatetarget", this.gameObject,
                        "onupdate", "OnSnapToStartOrEndUpdate",
                        "oncompletetarget", this.gameObject,
                        "oncomplete", "OnSnapToStartOrEndComplete"));
                }
                else if (this._verticalScrollView && lastElem.w > this.gameObject.transform.position.y + this._scrollView.Bottom)
                {
                    // Moves content down so the last view's bottom meets the window Bottom.
                    // Example: window bottom −5 and last bottom −4 give diff −1.001.
                    this._scrollingUp = false;

                    float diff = this.gameObject.transform.position.y + this._scrollView.Bottom - lastElem.w - 0.001f;

                    iTween.MoveBy(
                    this._itemContainer,
                    iTween.Hash("y", diff,
                        "time", 1f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutBounce,
                        "onupdatetarget", this.gameObject,
                        "onupdate", "OnSnapToStartOrEndUpdate",
                        "oncompletetarget", this.gameObject,
                        "oncomplete", "OnSnapToStartOrEndComplete"));
                }
                else if (!this._verticalScrollView && (firstElem.x > this.gameObject.transform.position.x + this._scrollView.Left || (scrollerTooSmall && this._snapFirstElementIfTooFewElements && lastElem.z < this.gameObject.transform.position.x + this._scrollView.Right)))
                {
                    // Moves content left (negative diff) so the first view's left edge meets the
                    // window Left; the direction flag is false to match.
                    this._scrollingUp = false;

                    float diff = this.gameObject.transform.position.x + this._scrollView.Left - firstElem.x - 0.001f;
                    iTween.MoveBy(
                    this._itemContainer,
                    iTween.Hash(
                        "x", diff,
                        "time", 1f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutBounce,
                        "onupdatetarget", this.gameObject,
                        "onupdate", "OnSnapToStartOrEndUpdate",
                        "oncompletetarget", this.gameObject,
                        "oncomplete", "OnSnapToStartOrEndComplete"));
                }
                else if (!this._verticalScrollView && lastElem.z < this.gameObject.transform.position.x + this._scrollView.Right)
                {
                    // Moves content right so the last view's right edge meets the window Right.
                    // Example: window right 3 and last right 2.5 give diff 0.501.
                    this._scrollingUp = true;

                    float diff = this.gameObject.transform.position.x + this._scrollView.Right - lastElem.z + 0.001f;
                    iTween.MoveBy(
                    this._itemContainer,
                    iTween.Hash("x", diff,
                        "time", 1f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutBounce,
                        "onupdatetarget", this.gameObject,
                        "onupdate", "OnSnapToStartOrEndUpdate",
                        "oncompletetarget", this.gameObject,
                        "oncomplete", "OnSnapToStartOrEndComplete"));
                }
            }
        }

        /// <summary>
        /// iTween calls this by name when the move ends. It moves the container's remaining offset
        /// into each view, zeroes the container and clears both snap flags, so gap detection
        /// resumes.
        /// </summary>
        private void OnSnapToStartOrEndComplete()
        {
            float currentXValue = this._itemContainer.transform.localPosition.x;
            float currentYValue = this._itemContainer.transform.localPosition.y;

            this._itemContainer.transform.localPosition = Vector3.zero;
            foreach (ScrollViewItemBase iter in this._itemViewList)
            {
                if (this._verticalScrollView)
                {
                    iter.transform.Translate(0, currentYValue, 0);
                }
                else
                {
                    iter.transform.Translate(currentXValue, 0, 0);
                }
            }

            this._shouldSnapToStartOrEnd = false;
            this._isSnappingToStartOrEnd = false;
        }

        /// <summary>
        /// iTween calls this by name each tween frame. It moves the container's offset since the
        /// last reset into the views and zeroes the container, so views and container never hold
        /// offsets together. The sign of the step sets the direction, so Update trims and refills
        /// the correct ends as the bounce moves back and forth.
        /// </summary>
        private void OnSnapToStartOrEndUpdate()
        {
            float currentXValue = this._itemContainer.transform.localPosition.x;
            float currentYValue = this._itemContainer.transform.localPosition.y;

            this._itemContainer.transform.localPosition = Vector3.zero;

            if (this._verticalScrollView)
            {
                this._scrollingUp = currentYValue > 0;
            }
            else
            {
                this._scrollingUp = currentXValue > 0;
            }

            foreach (ScrollViewItemBase iter in this._itemViewList)
            {
                if (this._verticalScrollView)
                {
                    iter.transform.Translate(0, currentYValue, 0);
                }
                else
                {
                    iter.transform.Translate(currentXValue, 0, 0);
                }
            }
        }

        #endregion

        #region Getters & Setters & Methods

        /// <summary>
        /// ClearItemViews sets this to false before a batch and true afterwards, so the batch ends
        /// in one full reload.
        /// </summary>
        public bool RefreshView
        {
            get
            {
                return this._refreshView;
            }
            set
            {
                this._refreshView = value;
                if (value)
                {
                    this.ReloadCurrentData();
                }
            }
        }

        /// <summary>
        /// Rebuilds views from _firstDataIndex after any data change. It cancels all motion and
        /// snapping, pools every live view and refills the window from the pool. The new first view
        /// is placed where the old one was, so the content does not jump.
        /// </summary>
        public virtual void ReloadCurrentData()
        {
            this._speed = 0;

            this._startedTouchingInside = false;
            this._userIsScrolling = false;

            this._shouldSnapToStartOrEnd = false;
            this._isSnappingToStartOrEnd = false;

            // Unity's overloaded null check also treats destroyed views as missing here.
            bool isItemViewListHasElements = this._itemViewList.Count > 0 && this._itemViewList.First() != null && this._itemViewList.First().transform != null;
            Vector3 currentSelectedItemPos = Vector3.zero;
            if (isItemViewListHasElements)
            {
                currentSelectedItemPos = this._itemViewList.First().transform.localPosition;
            }

            // Removing from the end keeps the indices not yet visited valid. Each view is
            // deactivated and pooled, not destroyed.
            for (int i = this._itemViewList.Count - 1; i >= 0; --i)
            {
                this.RemoveItem(i);
            }

            // The list may have shrunk. Example: first index 7 with 5 entries restarts at 0. With
            // no data, first becomes 0, last −1, and no view is added.
            if (this._firstDataIndex >= this._itemDataList.Count)
            {
                this._firstDataIndex = 0;
            }

            // Example: first index 3 gives last 2, so the first AddItemBack spawns data 3.
            this._lastDataIndex = this._firstDataIndex - 1;

            for (int i = 0; i < this._itemDataList.Count; ++i)
            {
                // Without looping, calls after the data end return false and add nothing, so the
                // loop just runs out its count.
                this.AddItemBack();

                if (i == 0 && isItemViewListHasElements)
                {
                    // Only the first view is moved. Later views anchor to the view before them, so
                    // they follow the restored position.
                    this._itemViewList.First().transform.localPosition = currentSelectedItemPos;
                }

                if (this._verticalScrollView)
                {
                    if (this._itemViewList.Last().transform.localPosition.y < this._scrollView.Bottom + this._minimumLimit)
                    {
                        break;
                    }
                }

                if (!this._verticalScrollView)
                {
                    if (this._itemViewList.Last().transform.localPosition.x > this._scrollView.Right + this._maximumLimit)
                    {
                        break;
                    }
                }
            }

            // A tiny speed marks the list as scrolling for the next Update. That pass runs the
            // refill loops and gap detection on the rebuilt views, which can then trigger a snap.
            this._speed = 0.01f;
            // Downward direction makes that pass add front views above the first view and trim
            // back views below the limit.
            this._scrollingUp = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Only a touch on this object or a child takes effect: it halts motion and any snap tween,
        /// cancels the snap state and marks the user as scrolling.
        /// </summary>
        private void HandleOn_TouchStart(Gesture gesture)
        {
            GameObject pickObject = Util.GeneralUtil.GetFirstPickObject(gesture.position);

            if (pickObject != null)
            {
                if (pickObject == this.gameObject || pickObject.transform.IsChildOf(this.transform))
                {
                    this._startedTouchingInside = true;
                    this._speed = 0;
                    iTween.Stop(this._itemContainer);
                    this._isSnappingToStartOrEnd = false;
                    this._userIsScrolling = true;
                }
            }
        }

        /// <summary>
        /// A release anywhere clears the touch state. Update can then decelerate the list and, once
        /// it is at rest, snap it.
        /// </summary>
        private void HandleOn_TouchUp(Gesture gesture)
        {
            this._startedTouchingInside = false;
            this._userIsScrolling = false;
        }

        private void HandleOn_SwipeStart(Gesture gesture)
        {

        }

        /// <summary>
        /// Sets speed from swipe velocity and damps it by how far the content has already pulled
        /// away from the edge it moves from. Mathf.Lerp clamps the factor to 0–1. Example: window
        /// height 10 and the last bottom 2 units above the window bottom give factor 0.8. A 10-unit
        /// gap gives speed 0, and a negative gap gives full speed.
        /// </summary>
        private void HandleOn_Swipe(Gesture gesture)
        {
            // The speed is scaled by the first or last view, so a list with no views takes none.
            if (this._startedTouchingInside && this._itemViewList.Count > 0)
            {
                if (this._verticalScrollView)
                {
                    // Pixel delta divided by the frame's delta time gives pixels per second.
                    // PixelsToUnits then converts this using AppManager.Retina; only the magnitude
                    // is kept, and the sign goes to _scrollingUp.
                    this._speed = Mathf.Abs(Util.GeneralUtil.PixelsToUnits(gesture.deltaPosition.y / gesture.deltaTime, AppManager.Retina));
                    this._scrollingUp = gesture.deltaPosition.y > 0;

                    if (this._scrollingUp)
                    {
                        this._speed = Mathf.Lerp(0, this._speed, 1.0f - (Util.GeneralUtil.GetDataRect(this._itemViewList.Last().gameObject).w - (this.gameObject.transform.position.y + this._scrollView.Bottom)) / this._scrollView.Height);

                    }
                    else
                    {
                        this._speed = Mathf.Lerp(0, this._speed, 1.0f - ((this.gameObject.transform.position.y + this._scrollView.Top) - Util.GeneralUtil.GetDataRect(this._itemViewList.First().gameObject).y) / this._scrollView.Height);
                    }
                }
                else
                {
                    this._speed = Mathf.Abs(Util.GeneralUtil.PixelsToUnits(gesture.deltaPosition.x / gesture.deltaTime, AppManager.Retina));
                    this._scrollingUp = gesture.deltaPosition.x > 0;

                    if (this._scrollingUp)
                    {
                        // Horizontal mirror: moving right is damped by the first view's left edge
                        // inside the window Left, and moving left by the last view's right edge
                        // inside the window Right.
                        this._speed = Mathf.Lerp(0, this._speed, 1.0f - (Util.GeneralUtil.GetDataRect(this._itemViewList.First().gameObject).x - (this.gameObject.transform.position.x + this._scrollView.Left)) / this._scrollView.Width);
                    }
                    else
                    {
                        this._speed = Mathf.Lerp(0, this._speed, 1.0f - ((this.gameObject.transform.position.x + this._scrollView.Right) - Util.GeneralUtil.GetDataRect(this._itemViewList.Last().gameObject).z) / this._scrollView.Width);
                    }
                }
            }
        }

        private void HandleOn_SwipeEnd(Gesture gesture)
        {

        }

        #endregion

        #region Other methods

        protected virtual void OnDrawGizmos()
        {

        }

        /// <summary>
        /// Appends by inserting at index Count.
        /// </summary>
        public virtual bool AddItemData(ScrollViewItemData data)
        {
            return this.AddItemData(data, this._itemDataList.Count);
        }

        /// <summary>
        /// Accepts any index from 0 to Count inclusive; anything else returns false with no change.
        /// Example for the reload test: first 2 and last 6 reload for index 7 but not 9. Wrapped
        /// with first 8, last 1 and Count 10: index 9 or 0 reloads, index 4 does not.
        /// </summary>
        public virtual bool AddItemData(ScrollViewItemData data, int index)
        {
            if (index >= 0 && index <= this._itemDataList.Count)
            {
                this._itemDataList.Insert(index, data);

                if (this._startPassed)
                {
                    // A reload happens only when the changed index falls inside the shown data
                    // range or one past it. The second clause covers a looping window that has
                    // wrapped, where _firstDataIndex is greater than _lastDataIndex: the shown
                    // range runs from _firstDataIndex to the end, then from 0 to _lastDataIndex.
                    if ((index >= this._firstDataIndex && index <= this._lastDataIndex + 1) ||
                        (this._firstDataIndex > this._lastDataIndex && (index >= this._firstDataIndex || index <= this._lastDataIndex + 1)))
                    {
                        this.ReloadCurrentData();
                    }
                }
                return true;
            }
            return false;
        }

        public virtual bool RemoveItemData(ScrollViewItemData data)
        {
            // IndexOf gives −1 for data not in the list, which the index overload rejects with
            // false. Only the first matching entry is removed.
            return this.RemoveItemData(this._itemDataList.IndexOf(data));
        }

        public virtual bool RemoveItemData(int index)
        {
            if (index >= 0 && index < this._itemDataList.Count)
            {
                this._itemDataList.RemoveAt(index);

                if (this._startPassed)
                {
                    // Same shown-range test as AddItemData, applied after the entry has been
                    // removed.
                    if ((index >= this._firstDataIndex && index <= this._lastDataIndex + 1) || 
                        (this._firstDataIndex > this._lastDataIndex && (index >= this._firstDataIndex || index <= this._lastDataIndex + 1)))
                    {
                        this.ReloadCurrentData();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reloads even before Start. With the list empty, every view is pooled and the indices
        /// become 0 and −1.
        /// </summary>
        public virtual void RemoveAllItemData()
        {
            this._itemDataList.Clear();
            this.ReloadCurrentData();
        }

        /// <summary>
        /// Removes every entry whose runtime type is T or derives from it. Walking backwards keeps
        /// the remaining indices valid. RemoveItemData can still reload per removal when the index
        /// is in the shown range, and the final RefreshView = true always reloads once.
        /// </summary>
        public virtual void ClearItemViews<T>()
        {
            this.RefreshView = false;
            for (int i = this.ItemDataCount - 1; i >= 0; --i)
            {
                if (this._itemDataList[i] is T)
                {
                    this.RemoveItemData(i);
                }
            }
            this.RefreshView = true;
        }

        /// <summary>
        /// Steps the first index back and places a view for that entry before the current first
        /// view. Without looping, index 0 returns false and nothing changes. A pooled view of the
        /// prefab's exact component type is reused, otherwise the prefab is instantiated.
        /// </summary>
        public virtual bool AddItemFront()
        {
            if (this._firstDataIndex == 0)
            {
                if (this._loopScrollView)
                {
                    this._firstDataIndex = this._itemDataList.Count - 1;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Adding Count before the modulo keeps the result non-negative. Example: first 3
                // becomes 2.
                this._firstDataIndex = (this._itemDataList.Count + this._firstDataIndex - 1) % this._itemDataList.Count;
            }

            ScrollViewItemData data = this._itemDataList[this._firstDataIndex];

            // Pooled views match on exact runtime type, so a pooled view of that type from any
            // prefab can be reused here.
            GameObject newElement = this.GetItemFromPool(data.ViewToSpawn.GetType());

            if (newElement == null)
            {
                newElement = (GameObject)GameObject.Instantiate(data.ViewToSpawn.gameObject);
            }
            // Pooled views were deactivated by RemoveItem, so both reused and new objects are
            // activated here.
            newElement.SetActive(true);

            ScrollViewItemBase newItemView = newElement.GetComponent<ScrollViewItemBase>();
            newItemView.Data = data;

            newElement.transform.parent = this._itemContainer.transform;
            if (this._verticalScrollView)
            {
                if (this._itemViewList.Count > 0 && this._itemViewList.First() != null && this._itemViewList.First().gameObject != null)
                {
                    // A new front view is anchored by its bottom to the top of the current first
                    // view, with _itemOffset as the gap. An empty list anchors it above the view's
                    // top edge instead.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.LowerCenter), new Util.OtherAnchor(this._itemViewList.First().gameObject, TextAnchor.UpperCenter, new Vector2(0, this._itemOffset)));
                }
                else
                {
                    // With no live views, the view's lower-centre is anchored at the window Top,
                    // above the visible area.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.LowerCenter), new Vector3(0, this._scrollView.Top, 0), this.transform);
                }

                // The anchored y is kept; x is forced to the window centre and z to −0.1.
                newElement.transform.localPosition = new Vector3(this._scrollView.Center.x, newElement.transform.localPosition.y, -0.1f);
            }
            else
            {
                if (this._itemViewList.Count > 0 && this._itemViewList.First() != null && this._itemViewList.First().gameObject != null)
                {
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.MiddleRight), new Util.OtherAnchor(this._itemViewList.First().gameObject, TextAnchor.MiddleLeft, new Vector2(-this._itemOffset, 0)));
                }
                else
                {
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.MiddleRight), new Vector3(this._scrollView.Left, 0, 0), this.transform);
                }

                newElement.transform.localPosition = new Vector3(newElement.transform.localPosition.x, this._scrollView.Center.y, -0.1f);
            }

            if (this._createObscurers)
            {
                // A pooled view already carries its ObscurableObjects component, so one is added
                // only when missing. Queue 3002 is one above the 3001 used by the masking planes.
                Util.ObscurableObjects obscurer = newElement.GetComponent<Util.ObscurableObjects>();

                if (obscurer == null)
                {
                    obscurer = newElement.AddComponent<Util.ObscurableObjects>();
                }

                obscurer.UseSharedMaterial = true;

                obscurer.RenderQueue = 3002;

                obscurer.UpdateRenderers();
            }

            // PushFront keeps view order aligned with data order after the first index moved back.
            Util.GeneralUtil.PushFront(this._itemViewList, newItemView);

            return true;
        }

        /// <summary>
        /// Mirror of AddItemFront at the back. Example: Count 4 and last 3 wrap to 0 when looping,
        /// otherwise return false. Last −1 becomes (−1 + 1) % 4 = 0.
        /// </summary>
        public virtual bool AddItemBack()
        {
            if (this._lastDataIndex == this._itemDataList.Count - 1)
            {
                if (this._loopScrollView)
                {
                    this._lastDataIndex = 0;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                this._lastDataIndex = (this._lastDataIndex + 1) % this._itemDataList.Count;
            }

            ScrollViewItemData data = this._itemDataList[this._lastDataIndex];

            GameObject newElement = this.GetItemFromPool(data.ViewToSpawn.GetType());

            if (newElement == null)
            {
                newElement = (GameObject)GameObject.Instantiate(data.ViewToSpawn.gameObject);
            }
            newElement.SetActive(true);

            ScrollViewItemBase newItemView = newElement.GetComponent<ScrollViewItemBase>();
            newItemView.Data = data;

            newElement.transform.parent = this._itemContainer.transform;
            if (this._verticalScrollView)
            {
                if (this._itemViewList.Count > 0 && this._itemViewList.Last() != null && this._itemViewList.Last().gameObject != null)
                {
                    // A new back view is anchored by its top to the bottom of the current last
                    // view, offset by -_itemOffset.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.UpperCenter), new Util.OtherAnchor(this._itemViewList.Last().gameObject, TextAnchor.LowerCenter, new Vector2(0, -this._itemOffset)));
                }
                else
                {
                    // With no live views, the view's upper-centre is anchored at the window Top,
                    // so the first view hangs from the top edge.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.UpperCenter), new Vector3(0, this._scrollView.Top, 0), this.transform);
                }

                newElement.transform.localPosition = new Vector3(this._scrollView.Center.x, newElement.transform.localPosition.y, -0.1f);
            }
            else
            {
                if (this._itemViewList.Count > 0 && this._itemViewList.Last() != null && this._itemViewList.Last().gameObject != null)
                {
                    // Horizontally, the new view's left-centre is anchored _itemOffset to the
                    // right of the last view's right-centre.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.MiddleLeft), new Util.OtherAnchor(this._itemViewList.Last().gameObject, TextAnchor.MiddleRight, new Vector2(this._itemOffset, 0)));
                }
                else
                {
                    // With no live views, the view's left-centre is anchored at the window Left.
                    Util.GeneralUtil.AnchorTo(newElement, new Util.Anchor(TextAnchor.MiddleLeft), new Vector3(this._scrollView.Left, 0, 0), this.transform);
                }

                newElement.transform.localPosition = new Vector3(newElement.transform.localPosition.x, this._scrollView.Center.y, -0.1f);
            }

            if (this._createObscurers)
            {
                Util.ObscurableObjects obscurer = newElement.GetComponent<Util.ObscurableObjects>();

                if (obscurer == null)
                {
                    obscurer = newElement.AddComponent<Util.ObscurableObjects>();
                }

                obscurer.UseSharedMaterial = true;

                obscurer.RenderQueue = 3002;

                obscurer.UpdateRenderers();
            }

            Util.GeneralUtil.PushBack(this._itemViewList, newItemView);

            return true;
        }

        /// <summary>
        /// IndexOf gives −1 for a view not in the live list, which the index overload rejects with
        /// false.
        /// </summary>
        protected virtual bool RemoveItem(ScrollViewItemBase item)
        {
            return this.RemoveItem(this._itemViewList.IndexOf(item));
        }

        /// <summary>
        /// Deactivates the view and moves it from the live list to the pool. Data indices are left
        /// alone; Update and ReloadCurrentData adjust them themselves.
        /// </summary>
        protected virtual bool RemoveItem(int index)
        {
            if (index >= 0 && index < this._itemViewList.Count)
            {
                this._itemViewList[index].gameObject.SetActive(false);

                this._deadPool.Add(this._itemViewList[index]);

                this._itemViewList.RemoveAt(index);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Inactive views waiting for reuse. They stay parented to the item container, and
        /// GetItemFromPool takes them out by type.
        /// </summary>
        private List<ScrollViewItemBase> _deadPool = new List<ScrollViewItemBase>();

        /// <summary>
        /// Takes the first pooled view whose type equals t exactly, removes it from the pool and
        /// returns its GameObject. It returns null when none matches, and the callers then
        /// instantiate.
        /// </summary>
        protected virtual GameObject GetItemFromPool(Type t)
        {
            int index = this._deadPool.FindIndex((ScrollViewItemBase value) =>
            {
                return value.GetType() == t;
            });

            if (index >= 0 && index < this._deadPool.Count)
            {
                GameObject retvalGO = this._deadPool[index].gameObject;

                this._deadPool.RemoveAt(index);

                return retvalGO;
            }
            return null;
        }

        /// <summary>
        /// Counts live views, which can be fewer than the data entries.
        /// </summary>
        public int ItemViewCount
        {
            get
            {
                return this._itemViewList.Count;
            }
        }

        public int ItemDataCount
        {
            get
            {
                return this._itemDataList.Count;
            }
        }

        #endregion
    }
}
