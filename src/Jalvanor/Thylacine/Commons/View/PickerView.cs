/*
 * Runs a vertical, drum-style scroll picker driven by EasyTouch gestures. The float _selectedItem
 * is the scroll position in item units. Swipes move it directly, a flick leaves _speed that Update
 * spends as inertia, and after release it snaps either to a whole item or to a target set through
 * SelectedId. Each frame Update places every item's button by its distance from that position,
 * squashing it and pushing it toward the upper or lower limit marker, and raises
 * OnSelectedItemChange when the rounded index changes. Start must run before Update, because it
 * builds the limit markers, the Items container and the touch subscriptions.
 */
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class PickerView: MonoBehaviour
    {
        /// <summary>
        /// Orders used by Sort: by localized title or by IntValue, ascending or descending; NO_SORT
        /// leaves the list alone.
        /// </summary>
        public enum PICKERVIEW_SORT
        {
            NO_SORT,
            ALPHANUMERIC,
            REVERSE_ALPHANUMERIC,
            BY_VALUE,
            REVERSE_BY_VALUE
        }

        /// <summary>
        /// Picks a generated date list in TryToLoadDatePicker; DEFAULT keeps the serialized items.
        /// </summary>
        public enum PICKERVIEW_TYPE
        {
            DEFAULT,
            DAY,
            MONTH,
            YEAR,
        }

        public delegate void SelectedItemChanged(int selectedItem);
        public event SelectedItemChanged OnSelectedItemChange;

        /// <summary>
        /// How many items fit between the centre and each limit; an item this many plus one away
        /// reaches the limit at zero height.
        /// </summary>
        [SerializeField]
        private float _amountShownAbove = 2;
        /// <summary>
        /// Scroll position in item units; its rounded value modulo the item count is the selected
        /// index, so 9.6 with 10 items selects item 0.
        /// </summary>
        private float _selectedItem;

        private GameObject _upperLimit;
        private GameObject _center;
        private GameObject _lowerLimit;

        [SerializeField]
        private List<PickerViewItem> _items = new List<PickerViewItem>();
        [SerializeField]
        private LocalizedTextMeshProButton _ltmpbToSpawn;
        [SerializeField]
        private bool _loopCollection = true;

        [SerializeField]
        private bool _snapToPoint = true;
        /// <summary>
        /// Pending target index for an animated snap, or -1 when snapping should settle on the
        /// nearest whole item.
        /// </summary>
        private int _snapToItem = -1;

        private GameObject _itemsGameObject;
        private bool _startedTouchingInside;
        private bool _isSnapping;

        /// <summary>
        /// Last index announced through OnSelectedItemChange, so Update raises the event only on a
        /// change; the starting -1 makes the first Update announce.
        /// </summary>
        private int _currentSelectedItem = -1;

        /// <summary>
        /// Inertia left by a flick, in the same per-frame scale that swipes use; Update applies it
        /// only while its magnitude exceeds 3.
        /// </summary>
        private float _speed;

        public PickerView.PICKERVIEW_SORT sort;
        public Color defaultTextColor = Color.black;
        public Color activeTextColor = Color.white;

        /// <summary>
        /// Must be set before the first TryToLoadDatePicker call, which Start makes, for it to
        /// affect the items.
        /// </summary>
        private PickerView.PICKERVIEW_TYPE _type;
        private bool _datePickerLoaded;

        private void Start()
        {
            // Runs before any item visuals are made, so a date list replaces the serialized items
            // first.
            TryToLoadDatePicker();

            // The template button stays hidden; CreateItem clones it.
            _ltmpbToSpawn.gameObject.SetActive(false);

            _itemsGameObject = new GameObject("Items");
            _itemsGameObject.transform.parent = gameObject.transform;
            _itemsGameObject.transform.localPosition = Vector3.zero;

            // The upper limit sits at dims.y, the lower at dims.w and the centre halfway between;
            // Update recomputes all three each frame.
            Vector4 dims = gameObject.GetDataRect(false);

            _upperLimit = new GameObject("UpperLimit");
            _upperLimit.transform.parent = transform;
            _upperLimit.gameObject.transform.position = new Vector3(0, dims.y, 0);

            _center = new GameObject("Center");
            _center.transform.parent = transform;
            _center.gameObject.transform.position = new Vector3(0, dims.w + ((dims.y - dims.w) / 2),0);

            _lowerLimit = new GameObject("LowerLimit");
            _lowerLimit.transform.parent = transform;
            _lowerLimit.gameObject.transform.position = new Vector3(0, dims.w, 0);

            EasyTouch.On_TouchStart += HandleOn_TouchStart;
            EasyTouch.On_TouchUp += HandleOn_TouchUp;

            EasyTouch.On_SwipeStart += HandleOn_SwipeStart;
            EasyTouch.On_Swipe += HandleOn_Swipe;
            EasyTouch.On_SwipeEnd += HandleOn_SwipeEnd;

            for(int i=0;i<_items.Count;i++)
            {
                if (_items[i].Item == null)
                {
                    CreateItem(_items[i]);
                }
            }


            for (int i = 0; i< _items.Count;i++)
            {
                LocalizedTextMeshProButton ltmpb = _items[i].Item;
                if (ltmpb != null)
                {
                    // Lights only the item at the starting position; after that,
                    // HandleInternalSelectedItemChanged does the colouring.
                    ltmpb.TextMesh.color = (i == Mathf.RoundToInt(Mathf.Abs(_selectedItem))%_items.Count) ? activeTextColor : defaultTextColor;
                }
            }
        }

        /// <summary>
        /// Fills _items for DAY (blank plus 1 to 28, 29 entries), MONTH (blank plus twelve
        /// localization keys valued 1 to 12) or YEAR (blank plus the last 100 years up to the
        /// current one, 102 entries); each list starts with an empty-title entry valued 0. The flag
        /// is set even for DEFAULT, so later calls do nothing whatever Type becomes.
        /// </summary>
        public void TryToLoadDatePicker()
        {
            if (!_datePickerLoaded)
            {
                switch (_type)
                {
                    case PICKERVIEW_TYPE.DAY:
                        Debug.Log("Trying to load date picker :: DAY");
                        _items.Clear();
                        _items.Add(new PickerViewItem(string.Empty, 0));
                        for (int i = 1; i <= 28; i++)
                        {
                            _items.Add(new PickerViewItem(i.ToString(), i));
                        }

                        break;
                    case PICKERVIEW_TYPE.MONTH:
                        Debug.Log("Trying to load date picker :: MONTH");
                        _items.Clear();
                        _items.Add(new PickerViewItem(string.Empty, 0));
                        _items.Add(new PickerViewItem("general.date.month.january", 1));
                        _items.Add(new PickerViewItem("general.date.month.february", 2));
                        _items.Add(new PickerViewItem("general.date.month.march", 3));
                        _items.Add(new PickerViewItem("general.date.month.april", 4));
                        _items.Add(new PickerViewItem("general.date.month.may", 5));
                        _items.Add(new PickerViewItem("general.date.month.june", 6));
                        _items.Add(new PickerViewItem("general.date.month.july", 7));
                        _items.Add(new PickerViewItem("general.date.month.august", 8));
                        _items.Add(new PickerViewItem("general.date.month.september", 9));
                        _items.Add(new PickerViewItem("general.date.month.october", 10));
                        _items.Add(new PickerViewItem("general.date.month.november", 11));
                        _items.Add(new PickerViewItem("general.date.month.december", 12));
                        break;
                    case PICKERVIEW_TYPE.YEAR:
                        Debug.Log("Trying to load date picker :: YEAR");
                        _items.Clear();
                        _items.Add(new PickerViewItem(string.Empty, 0));
                        for (int i = System.DateTime.Now.Year - 100; i <= System.DateTime.Now.Year; i++)
                        {
                            _items.Add(new PickerViewItem(i.ToString(), i));
                        }
                        break;
                    default:
                        break;
                }
                _datePickerLoaded = true;
            }
        }

        public List<PickerViewItem> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// The getter rounds the position and wraps it by the count.
        /// </summary>
        public int SelectedId
        {
            get
            {
                return Mathf.RoundToInt(_selectedItem)%_items.Count;
            }
            // Does not move at once: if the wrapped target differs, it stores the raw value as the
            // snap target and Update animates there. A value of -1, as the value-based setters
            // pass when nothing matches, leaves _snapToItem at -1, so the picker just settles on
            // the nearest whole item.
            set
            {
                if (Mathf.RoundToInt(_selectedItem)%_items.Count != value%_items.Count)
                {
                    _isSnapping = true;
                    _snapToItem = value;
                }
            }
        }

        public PickerViewItem SelectedItem
        {
            get
            {
                return _items[Mathf.RoundToInt(_selectedItem)%_items.Count];
            }
            set
            {
                // An item that is not in the list selects index 0.
                int index = _items.IndexOf(value);
                Debug.Log("SETTING SELECTED ITEM INDEX :: " + index);
                SelectedId = index >= 0 ? index : 0;
            }
        }

        public int SelectedItemIntValue
        {
            get
            {
                return _items[Mathf.RoundToInt(_selectedItem) % _items.Count].IntValue;
            }
            set
            {
                SelectedId = _items.FindIndex((v) => { return v.IntValue == value; });
            }
        }

        public string SelectedItemStringValue
        {
            get
            {
                return _items[Mathf.RoundToInt(_selectedItem) % _items.Count].StringValue;
            }
            set
            {
                SelectedId = _items.FindIndex((v) => { return v.StringValue == value; });
            }
        }

        public PickerView.PICKERVIEW_TYPE Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Unsubscribes the same handlers Start added, so EasyTouch holds no delegates to a
        /// destroyed picker.
        /// </summary>
        private void OnDestroy()
        {
            EasyTouch.On_TouchStart -= HandleOn_TouchStart;
            EasyTouch.On_TouchUp -= HandleOn_TouchUp;

            EasyTouch.On_SwipeStart -= HandleOn_SwipeStart;
            EasyTouch.On_Swipe -= HandleOn_Swipe;
            EasyTouch.On_SwipeEnd -= HandleOn_SwipeEnd;
        }

        /// <summary>
        /// Clones the template, stretches its sliced sprite to the picker's own width, uses Title
        /// as the localization Key and parents it under the Items object. Storing it in pvi.Item
        /// keeps Start and Update from creating it again.
        /// </summary>
        private void CreateItem(PickerViewItem pvi)
        {
            float spriteWidth = gameObject.GetComponent<tk2dSlicedSprite>().dimensions.x;

            GameObject gob = Instantiate(_ltmpbToSpawn.gameObject) as GameObject;
            gob.SetActive(true);
            tk2dSlicedSprite spriteRenderer = gob.GetComponent<tk2dSlicedSprite>();
            Vector2 dimensions = spriteRenderer.dimensions;
            dimensions.x = spriteWidth;
            spriteRenderer.dimensions = dimensions;

            LocalizedTextMeshProButton ltmpb = gob.GetComponent<LocalizedTextMeshProButton>();
            ltmpb.Key = pvi.Title;
            ltmpb.TextMesh.color = defaultTextColor;

            gob.transform.parent = _itemsGameObject.transform;

            pvi.Item = ltmpb;
        }

        private void HandleOn_TouchStart(Gesture gesture)
        {
            // The touch counts as inside only when this object is among those picked at the touch
            // point; such a touch cancels any snap and stops inertia.
            GameObject[] pickObjects = GeneralUtil.GetAllPickObjects(gesture.position);
            foreach (GameObject gob in pickObjects)
            {
                if (gob == this.gameObject)
                {
                    _startedTouchingInside = true;
                    _isSnapping = false;
                    _snapToItem = -1;
                }
            }

            if (_startedTouchingInside)
            {
                _speed = 0;
            }
        }

        /// <summary>
        /// Starting the snap here lets a released drag settle, but Update only snaps once the
        /// flick's _speed has dropped to 3 or below.
        /// </summary>
        private void HandleOn_TouchUp(Gesture gesture)
        {
            if (_startedTouchingInside && _snapToPoint)
            {
                _isSnapping = true;
            }
            _startedTouchingInside = false;
        }

        private void HandleOn_SwipeStart(Gesture gesture)
        {
            
        }

        private void HandleOn_Swipe(Gesture gesture)
        {
            if (_startedTouchingInside)
            {
                // Every 30 pixels of vertical drag, with both sides converted through
                // PixelsToUnits, moves one item.
                _selectedItem += gesture.deltaPosition.y.PixelsToUnits() / 30.0f.PixelsToUnits();

                // Without looping, the position stays between the first and last item; with
                // looping, Mathf.Repeat wraps it into [0, Count), so 10.4 with 10 items becomes
                // 0.4.
                if (!_loopCollection)
                {
                    _selectedItem = Mathf.Clamp(_selectedItem, 0, _items.Count - 1);
                }
                else
                {
                    _selectedItem = Mathf.Abs(Mathf.Repeat(_selectedItem, _items.Count));
                }
            }
        }

        private void HandleOn_SwipeEnd(Gesture gesture)
        {
            if (_startedTouchingInside)
            {
                // Ten times the final frame's drag step becomes the flick speed.
                _speed = (gesture.deltaPosition.y.PixelsToUnits() / 30.0f.PixelsToUnits()) * 10;
            }
        }

        /// <summary>
        /// Called when the container opens: drops leftover inertia and, with snapping on, settles
        /// the wheel.
        /// </summary>
        public void HandleOnOpen()
        {
            _speed = 0;
            if (_snapToPoint)
            {
                _isSnapping = true;
            }
        }

        public void Sort()
        {
            Sort(sort);
        }

        /// <summary>
        /// The LINQ orderings are stable and ToList builds a new list, so a list reference taken
        /// earlier from Items no longer reflects _items. _selectedItem is not changed, so the
        /// selection stays on the same index rather than the same item.
        /// </summary>
        public void Sort(PICKERVIEW_SORT pSort)
        {
            switch (pSort)
            {
                case PICKERVIEW_SORT.ALPHANUMERIC:
                    _items = _items.OrderBy((value) => { return LanguageManager.Singleton.GetValue(value.Title); }).ToList<PickerViewItem>();
                    break;
                case PICKERVIEW_SORT.REVERSE_ALPHANUMERIC:
                    _items = _items.OrderByDescending((value) => { return LanguageManager.Singleton.GetValue(value.Title); }).ToList<PickerViewItem>();
                    break;
                case PICKERVIEW_SORT.BY_VALUE:
                    _items = _items.OrderBy((value) => { return value.IntValue; }).ToList<PickerViewItem>();
                    break;
                case PICKERVIEW_SORT.REVERSE_BY_VALUE:
                    _items = _items.OrderByDescending((value) => { return value.IntValue; }).ToList<PickerViewItem>();
                    break;
                default:
                    break;
            }
        }

        private void Update()
        {
            // Handle Swipe up & down
            if (Mathf.Abs(_speed) > 3)
            {
                if(_speed > 0)
                {
                    _speed -= 20 * Time.deltaTime;
                }
                else
                {
                    _speed += 20 * Time.deltaTime;
                }
                
                _selectedItem += _speed.PixelsToUnits() / 30.0f.PixelsToUnits();

                if (!_loopCollection)
                {
                    _selectedItem = Mathf.Clamp(_selectedItem, 0, _items.Count - 1);
                }
                else
                {
                    _selectedItem = Mathf.Abs(Mathf.Repeat(_selectedItem, _items.Count));
                }
            }
            else if (_isSnapping && _snapToItem >= 0)
            {
                // Picks the smaller of the direct gap and the gap measured with the position one
                // lap back. With 10 items, position 9 and target 1, the direct gap is 8 but 1 - (9
                // - 10) = 2, so it moves up by 2 and wraps past the end.
                if (_loopCollection)
                {
                    if (Mathf.Abs(_snapToItem - _selectedItem) < Mathf.Abs(_snapToItem - (_selectedItem - _items.Count)))
                    {
                        float val = Mathf.Abs(_snapToItem - _selectedItem);
                        if (_snapToItem - _selectedItem > 0)
                        {
                            _selectedItem += 20 * Time.deltaTime;
                        }
                        else
                        {
                            _selectedItem -= 20 * Time.deltaTime;
                        }
                        // Snapping moves 20 items per second and, once the distance is within
                        // one frame's move, lands on the target exactly and ends.
                        if (val - 20 * Time.deltaTime <= 0)
                        {
                            _selectedItem = _snapToItem;
                            _isSnapping = false;
                            _snapToItem = -1;
                        }
                    }
                    else
                    {
                        float val = Mathf.Abs(_snapToItem - (_selectedItem - _items.Count));
                        if (_snapToItem - (_selectedItem - _items.Count) > 0)
                        {
                            _selectedItem += 20 * Time.deltaTime;
                        }
                        else
                        {
                            _selectedItem -= 20 * Time.deltaTime;
                        }
                        if (val - 20 * Time.deltaTime <= 0)
                        {
                            _selectedItem = _snapToItem;
                            _isSnapping = false;
                            _snapToItem = -1;
                        }
                    }
                }
                else
                {
                    // Without looping, the snap moves one item per second and stops on the target
                    // once it passes it.
                    if (_selectedItem < _snapToItem)
                    {
                        _selectedItem += Time.deltaTime;
                        if (_selectedItem > _snapToItem)
                        {
                            _selectedItem = _snapToItem;
                            _isSnapping = false;
                            _snapToItem = -1;
                        }
                    }
                    else
                    {
                        _selectedItem -= Time.deltaTime;
                        if (_selectedItem < _snapToItem)
                        {
                            _selectedItem = _snapToItem;
                            _isSnapping = false;
                            _snapToItem = -1;
                        }
                    }
                }

                if (!_loopCollection)
                {
                    _selectedItem = Mathf.Clamp(_selectedItem, 0, _items.Count - 1);
                }
                else
                {
                    _selectedItem = Mathf.Abs(Mathf.Repeat(_selectedItem, _items.Count));
                }
            }
            else if (_isSnapping)
            {
                // Free settling moves one item per second toward the nearest whole index and stops
                // there: 2.6 rises to 3 and 2.4 falls to 2.
                if (_selectedItem < Mathf.RoundToInt(_selectedItem))
                {
                    _selectedItem += Time.deltaTime;

                    if (!_loopCollection)
                    {
                        _selectedItem = Mathf.Clamp(_selectedItem, _selectedItem, Mathf.RoundToInt(_selectedItem));
                    }
                    else
                    {
                        _selectedItem = Mathf.Abs(Mathf.Repeat(_selectedItem, _items.Count));
                    }

                    if (_selectedItem >= Mathf.RoundToInt(_selectedItem))
                    {
                        _isSnapping = false;
                        _selectedItem = Mathf.RoundToInt(_selectedItem);
                    }
                }
                else
                {
                    _selectedItem -= Time.deltaTime;
                    if (!_loopCollection)
                    {
                        _selectedItem = Mathf.Clamp(_selectedItem, Mathf.RoundToInt(_selectedItem), _selectedItem);
                    }
                    else
                    {
                        _selectedItem = Mathf.Abs(Mathf.Repeat(_selectedItem, _items.Count));
                    }

                    
                    if (_selectedItem <= Mathf.RoundToInt(_selectedItem))
                    {
                        _isSnapping = false;
                        _selectedItem = Mathf.RoundToInt(_selectedItem);
                    }
                }
            }

            // Limits are refreshed every frame so the layout follows changes to the picker's
            // rectangle.
            Vector4 dims = gameObject.GetDataRect(false);
            _upperLimit.gameObject.transform.position = new Vector3(0, dims.y, 0);
            _center.gameObject.transform.position = new Vector3(0, dims.w + ((dims.y - dims.w) / 2), 0);
            _lowerLimit.gameObject.transform.position = new Vector3(0, dims.w, 0);

            // Calling CreateItem here gives visuals to items added after Start.
            for (int i=0;i<_items.Count;i++)
            {
                if (_items[i].Item == null)
                {
                    CreateItem(_items[i]);
                }
                
                int indexItem = i;
                // Near either end, the wrapped neighbours are moved one lap over so they show on
                // the right side. With 10 items and _amountShownAbove 2, while the position is
                // under 3, items 8 and 9 count as -2 and -1 and appear above item 0.
                if (_loopCollection)
                {
                    if (_selectedItem < (_amountShownAbove + 1) && i > (_items.Count - (_amountShownAbove+1)))
                    {
                        indexItem -= _items.Count;
                    }
                    else if (_selectedItem > (_items.Count - (_amountShownAbove + 1)) && i < (_amountShownAbove + 1))
                    {
                        indexItem += _items.Count;
                    }
                }

                
                bool isAboveCenter = indexItem < _selectedItem;
                float abgDist = 0;
                if (isAboveCenter)
                {
                    abgDist = _upperLimit.transform.position.y - _center.transform.position.y;
                }
                else
                {
                    abgDist = _lowerLimit.transform.position.y - _center.transform.position.y;
                }

                // The distance d from the position, capped at _amountShownAbove + 1, maps to an
                // angle of 90 degrees times d / (_amountShownAbove + 1). Height is scaled by the
                // cosine of that angle, and the offset toward the limit is its sine times the
                // centre-to-limit gap. With _amountShownAbove 2 and d 1.5, the angle is 45
                // degrees, so height and offset are both about 0.71.
                float selectedItemDistToThis = Mathf.Abs(_selectedItem - indexItem);
                float clampedDistToThis = Mathf.Clamp(selectedItemDistToThis, 0, _amountShownAbove+1);
                float valueForItem = clampedDistToThis / (_amountShownAbove + 1);
                
                float scale = Mathf.Lerp(0, 90, valueForItem);
                float scaleForPosition = Mathf.Sin((scale * Mathf.PI) / 180);
                float posOffset = Mathf.Lerp(0, abgDist, scaleForPosition);

                _items[i].Item.transform.localScale = new Vector3(1, Mathf.Cos((scale * Mathf.PI) / 180), 1);
                // z is -0.5 plus the offset above the centre and minus it below.
                _items[i].Item.transform.localPosition = new Vector3(0, posOffset, -0.5f + (isAboveCenter ? posOffset : -posOffset));
            }

            // Needs at least one item, because the index is taken modulo the count.
            int currentSelectedItem = Mathf.RoundToInt(_selectedItem)%_items.Count;

            if (_currentSelectedItem != currentSelectedItem)
            {
                _currentSelectedItem = currentSelectedItem;
                HandleInternalSelectedItemChanged(_currentSelectedItem);
            }
        }

        /// <summary>
        /// Recolours only the items that already have a button, then notifies subscribers.
        /// </summary>
        private void HandleInternalSelectedItemChanged(int selectedItem)
        {
            Debug.Log("Selected item changed to :: " + selectedItem);

            for (int i = 0; i < _items.Count; i++)
            {
                LocalizedTextMeshProButton ltmpb = _items[i].Item;
                if (ltmpb != null)
                {
                    ltmpb.TextMesh.color = (i == selectedItem) ? activeTextColor : defaultTextColor;
                }
            }

            if (OnSelectedItemChange != null)
            {
                OnSelectedItemChange(selectedItem);
            }
        }

        /// <summary>
        /// Jumps without animation to the absolute value wrapped by the count, so -3 with 10 items
        /// selects 3. It sets _currentSelectedItem itself so Update does not raise the event a
        /// second time.
        /// </summary>
        public void SetSelectedIdImmediate(int selectedItem)
        {
            if (Mathf.RoundToInt(_selectedItem)%_items.Count != Mathf.Abs(selectedItem)%_items.Count)
            {
                _selectedItem = Mathf.Abs(selectedItem)%_items.Count;
                _currentSelectedItem = (int)_selectedItem;
                HandleInternalSelectedItemChanged(_currentSelectedItem);
            }
        }

        public void SetSelectedItemImmediate(PickerViewItem item)
        {
            Debug.Log(name + " count :: " + _items.Count);
            int index = _items.IndexOf(item);
            SetSelectedIdImmediate(index >= 0 ? index : 0);
        }

        public void SetSelectedItemImmediateByIntValue(int value)
        {
            // An unmatched value gives -1 from FindIndex, which the clamp turns into index 0, the
            // first item.
            int index = Mathf.Clamp(_items.FindIndex((v) => { return v.IntValue == value; }), 0, _items.Count - 1);
            if (Mathf.RoundToInt(_selectedItem) % _items.Count != index % _items.Count)
            {
                _selectedItem = index;
                _currentSelectedItem = (int)_selectedItem;
                HandleInternalSelectedItemChanged(_currentSelectedItem);
            }
        }

        public void SetSelectedItemImmediateByStringValue(string value)
        {
            int index = Mathf.Clamp(_items.FindIndex((v) => { return v.StringValue == value; }), 0, _items.Count - 1);
            if (Mathf.RoundToInt(_selectedItem) % _items.Count != index % _items.Count)
            {
                _selectedItem = index;
                _currentSelectedItem = (int)_selectedItem;
                HandleInternalSelectedItemChanged(_currentSelectedItem);
            }
        }

        /// <summary>
        /// Draws the limit markers in the scene view in green, blue and red once Start has created
        /// them.
        /// </summary>
        void OnDrawGizmos()
        {
            if (_upperLimit != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(_upperLimit.transform.position, Vector3.one / 10);
            }

            if (_center != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireCube(_center.transform.position, Vector3.one / 10);
            }

            if (_lowerLimit != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(_lowerLimit.transform.position, Vector3.one / 10);
            }
        }

    }
}
