/*
 * Builds a date picker from three picker wheels for day, month and year, on top of the base
 * panel's open, close and tap-outside behaviour. Init gives each assigned wheel its type, loads it
 * and subscribes to its selection changes. A month or year change resizes the day wheel to the
 * length of that month, and any change rewrites the open button's text to the chosen date or the
 * default text. SetDate and Clear set the wheels directly, and the Day, Month and Year properties
 * read their selected values back, with 0 meaning unset.
 */
using UnityEngine;
using System;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
    public class PickerViewContainerDate : PickerViewContainerBase
    {
        [SerializeField]
        protected PickerView _pickerViewDay;

        [SerializeField]
        protected PickerView _pickerViewMonth;

        [SerializeField]
        protected PickerView _pickerViewYear;

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            // base.Awake already reached this class's Init through Close, so this call finds
            // _initialized set and does nothing.
            Init();
        }

        public override void Init()
        {
            if (!_initialized)
            {
                Debug.Log("Initializing PickerViewContainerDate");
                // base.Init sets _initialized, but the check above has already passed, so the
                // wheel setup below still runs once.
                base.Init();

                //PickerViews
                if (_pickerViewDay != null)
                {
                    // Each assigned wheel is given its type and loaded before its selection
                    // handler is attached; a wheel that is not assigned is skipped.
                    _pickerViewDay.Type = PickerView.PICKERVIEW_TYPE.DAY;
                    _pickerViewDay.TryToLoadDatePicker();
                    _pickerViewDay.OnSelectedItemChange += HandleOnPickerViewDaySelectedItemChange;
                }

                if (_pickerViewMonth != null)
                {
                    _pickerViewMonth.Type = PickerView.PICKERVIEW_TYPE.MONTH;
                    _pickerViewMonth.TryToLoadDatePicker();
                    _pickerViewMonth.OnSelectedItemChange += HandleOnPickerViewMonthSelectedItemChange;
                }

                if (_pickerViewYear != null)
                {
                    _pickerViewYear.Type = PickerView.PICKERVIEW_TYPE.YEAR;
                    _pickerViewYear.TryToLoadDatePicker();
                    _pickerViewYear.OnSelectedItemChange += HandleOnPickerViewYearSelectedItemChange;
                }

                _initialized = true;
            }
        }

        protected override void OnDestroy()
        {
            // Removes the wheel handlers, using the same null checks that Init used to add them.
            base.OnDestroy();

            //PickerViews
            if (_pickerViewDay != null)
            {
                _pickerViewDay.OnSelectedItemChange -= HandleOnPickerViewDaySelectedItemChange;
            }

            if (_pickerViewMonth != null)
            {
                _pickerViewMonth.OnSelectedItemChange -= HandleOnPickerViewMonthSelectedItemChange;
            }

            if (_pickerViewYear != null)
            {
                _pickerViewYear.OnSelectedItemChange -= HandleOnPickerViewYearSelectedItemChange;
            }
        }

        #endregion

        #region Public methods

        public override void Open()
        {
            base.Open();

            // Each wheel is told it opened only after base.Open has activated the panel.
            _pickerViewDay.HandleOnOpen();
            _pickerViewMonth.HandleOnOpen();
            _pickerViewYear.HandleOnOpen();
        }

        public override void Toggle()
        {
            base.Toggle();

            // The wheels are notified only when the toggle has left the panel open.
            if(IsOpen)
            {   
                _pickerViewDay.HandleOnOpen();
                _pickerViewMonth.HandleOnOpen();
                _pickerViewYear.HandleOnOpen();
            }
        }

        public void SetDate(DateTime dt)
        {
            // SetDate selects each wheel by its value, not its position; the day comes last, once
            // the month and year have sized the day wheel.
            Debug.Log("Setting datetime for pickerview (" + name + ") " + dt.ToString("dd-MMM-yyyy"));

            _pickerViewMonth.SetSelectedItemImmediateByIntValue(dt.Month);
            _pickerViewYear.SetSelectedItemImmediateByIntValue(dt.Year);
            _pickerViewDay.SetSelectedItemImmediateByIntValue(dt.Day);
        }

        public void Clear()
        {
            // Selects by position, not by value as SetDate does; position 0 is the blank item on
            // the day wheel.
            _pickerViewDay.SetSelectedIdImmediate(0);
            _pickerViewMonth.SetSelectedIdImmediate(0);
            _pickerViewYear.SetSelectedIdImmediate(0);
        }

        void HandleOnPickerViewDaySelectedItemChange(int selectedItem)
        {
            // Updates the button only once every wheel has a selection; for example, 5 March 2016
            // sets the key to "5 Mar 2016" under an English culture, while a 0 on any wheel falls
            // back to the default text.
            if (_openButton != null && _pickerViewDay != null && _pickerViewDay.SelectedItem != null && _pickerViewMonth != null && _pickerViewMonth.SelectedItem != null && _pickerViewYear != null && _pickerViewYear.SelectedItem != null)
            {
                _openButton.Key = GeneralUtil.IsNullOrEmpty(Date) ? _openButtonDefaultText : Date;
            }
        }

        void HandleOnPickerViewMonthSelectedItemChange(int selectedItem)
        {
            //Process days
            if (_pickerViewMonth.SelectedItem.IntValue != 0 && _pickerViewYear.SelectedItem.IntValue != 0)
            {
                // The day wheel must hold the blank item and one item for each day of the month.
                // February 2015 gives 28, so a wheel up to 31 loses the items for 31, 30 and 29.
                // February 2016 gives 29, so a wheel up to 28 gains 29.
                int daysInMonth = DateTime.DaysInMonth(_pickerViewYear.SelectedItem.IntValue, _pickerViewMonth.SelectedItem.IntValue);

                //Adds or destroys day items
                if (daysInMonth > _pickerViewDay.Items.Count - 1)
                {
                    // New items continue from the current count; after the blank item at 0, each
                    // item's value equals its position.
                    for (int i = _pickerViewDay.Items.Count; i <= daysInMonth; i++)
                    {
                        _pickerViewDay.Items.Add(new PickerViewItem(i.ToString(), i));
                    }
                }
                else
                {
                    // Counts down from the last index so RemoveAt never shifts an item the loop
                    // has yet to visit, and destroys each item's GameObject before dropping its
                    // entry; a count of daysInMonth + 1 leaves nothing to remove.
                    for (int i = _pickerViewDay.Items.Count - 1; i > daysInMonth; i--)
                    {
                        Destroy(_pickerViewDay.Items[i].Item.gameObject);
                        _pickerViewDay.Items.RemoveAt(i);
                    }
                }
            }

            if (_openButton != null && _pickerViewDay != null && _pickerViewDay.SelectedItem != null && _pickerViewMonth != null && _pickerViewMonth.SelectedItem != null && _pickerViewYear != null && _pickerViewYear.SelectedItem != null)
            {
                _openButton.Key = GeneralUtil.IsNullOrEmpty(Date) ? _openButtonDefaultText : Date;
            }
        }

        void HandleOnPickerViewYearSelectedItemChange(int selectedItem)
        {
            // Both values must be nonzero: a blank month or year is 0, and DateTime.DaysInMonth
            // throws for a month outside 1 to 12 or a year below 1.
            if (_pickerViewMonth.SelectedItem.IntValue != 0 && _pickerViewYear.SelectedItem.IntValue != 0)
            {
                // Uses the same resizing as the month handler, since a year change alone moves
                // February between 28 and 29 days, as from 2015 to 2016.
                int daysInMonth = DateTime.DaysInMonth(_pickerViewYear.SelectedItem.IntValue, _pickerViewMonth.SelectedItem.IntValue);

                //Adds or destroys day items
                if (daysInMonth > _pickerViewDay.Items.Count - 1)
                {
                    // For example, items 0 to 28 give a count of 29; with 29 days the loop adds
                    // one item labelled "29" with value 29.
                    for (int i = _pickerViewDay.Items.Count; i <= daysInMonth; i++)
                    {
                        _pickerViewDay.Items.Add(new PickerViewItem(i.ToString(), i));
                    }
                }
                else
                {
                    for (int i = _pickerViewDay.Items.Count - 1; i > daysInMonth; i--)
                    {
                        Destroy(_pickerViewDay.Items[i].Item.gameObject);
                        _pickerViewDay.Items.RemoveAt(i);
                    }
                }
            }

            if (_openButton != null && _pickerViewDay != null && _pickerViewDay.SelectedItem != null && _pickerViewMonth != null && _pickerViewMonth.SelectedItem != null && _pickerViewYear != null && _pickerViewYear.SelectedItem != null)
            {
                _openButton.Key = GeneralUtil.IsNullOrEmpty(Date) ? _openButtonDefaultText : Date;
            }
        }

        #endregion

        #region Getters / Setters

        //PickerViews
        public PickerView PickerViewDay { get { return _pickerViewDay; } }
        public PickerView PickerViewMonth { get { return _pickerViewMonth; } }
        public PickerView PickerViewYear { get { return _pickerViewYear; } }

        /// <summary>
        /// Built from the three selected values and formatted as "d MMM yyyy"; any value of 0 gives
        /// an empty string, which the handlers treat as no date.
        /// </summary>
        public string Date
        {
            get
            {
                if (Day != 0 && Month != 0 && Year != 0)
                {
                    return new DateTime(Year, Month, Day).ToString("d MMM yyyy");
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Day, Month and Year each read the IntValue of their wheel's selected item; the handlers
        /// check that every SelectedItem exists before reading Date through them.
        /// </summary>
        public int Day
        {
            get { return _pickerViewDay.SelectedItem.IntValue; }
        }

        public int Month
        {
            get { return _pickerViewMonth.SelectedItem.IntValue; }
        }

        public int Year
        {
            get { return _pickerViewYear.SelectedItem.IntValue; }
        }

        #endregion
    }
}
