/*
 * Wraps a PickerView in an openable container whose open button shows the current choice. Init is
 * called from Awake and guarded by _initialized. It subscribes to the picker's selection event
 * and, when _itemsFromFile is set, appends one PickerViewItem per entry of its "items" JSON array
 * before sorting the picker. Opening, or toggling to open, calls the picker's HandleOnOpen so it
 * settles on a whole item.
 */
using Jalvanor.Thylacine.Commons.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class PickerViewContainer: PickerViewContainerBase
    {
        [SerializeField]
        protected PickerView _pickerView;

        protected override void Awake()
        {
            base.Awake();

            Init();
        }

        public override void Init()
        {
            if (!_initialized)
            {
                Debug.Log("Initializing PickerViewContainer");
                
                base.Init();
                if (_pickerView != null)
                {
                    _pickerView.OnSelectedItemChange += HandleOnPickerViewSelectedItemChange;

                    if (_itemsFromFile != null)
                    {
                        // Each entry may carry "title", "stringvalue" and "intvalue"; missing
                        // fields default to an empty string or 0, and the number is cast to int,
                        // dropping any fraction.
                        JSONObject json = new JSONObject(_itemsFromFile.text);
                        List<JSONObject> items = json.GetField("items").list;
                        foreach (JSONObject item in items)
                        {
                            
                            string title = string.Empty;
                            if (item.HasField("title"))
                            {
                                title = item.GetField("title").str;
                            }

                            string stringvalue = string.Empty;
                            if (item.HasField("stringvalue"))
                            {
                                stringvalue = item.GetField("stringvalue").str;
                            }

                            int intvalue = 0;
                            if (item.HasField("intvalue"))
                            {
                                intvalue = (int)item.GetField("intvalue").n;
                            }

                            _pickerView.Items.Add(new PickerViewItem(title, stringvalue, intvalue));
                        }

                        // Sorts by the picker's own sort setting. If the picker's Type is a date
                        // type, a first TryToLoadDatePicker call made after this clears these
                        // items.
                        _pickerView.Sort();
                    }
                    
                }

                _initialized = true;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_pickerView != null)
            {
                _pickerView.OnSelectedItemChange -= HandleOnPickerViewSelectedItemChange;
            }
        }

        public override void Open()
        {
            base.Open();
            _pickerView.HandleOnOpen();
        }

        public override void Toggle()
        {
            base.Toggle();
            if (IsOpen)
            {
                _pickerView.HandleOnOpen();
            }
        }

        private void HandleOnPickerViewSelectedItemChange(int selectedItem)
        {
            if (_openButton != null)
            {
                // An empty title, such as the date lists' blank first entry, shows the default
                // button text instead.
                _openButton.Key = _pickerView.SelectedItem.Title.IsNullOrEmpty() ? _openButtonDefaultText : _pickerView.SelectedItem.Title;
            }
        }

        public PickerView PickerView
        {
            get
            {
                return _pickerView;
            }
        }
    }
}
