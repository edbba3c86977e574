/*
 * Holds one picker entry: a title used as a localization key, a string value and an int value, all
 * serialized, plus the runtime button spawned for it. The constructors differ in how each value is
 * derived from the other.
 */
using System;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    [Serializable]
    public class PickerViewItem
    {
        [SerializeField]
        private int _intValue = 0;

        /// <summary>
        /// Not serialized; PickerView fills it in once it spawns the entry's button.
        /// </summary>
        private LocalizedTextMeshProButton _item;

        [SerializeField]
        private string _title = string.Empty;
        [SerializeField]
        private string _stringValue = string.Empty;

        /// <summary>
        /// IntValue comes from parsing stringValue; int.TryParse yields 0 on failure, so "12" gives
        /// 12 and "abc" gives 0.
        /// </summary>
        public PickerViewItem(string title, string stringValue)
        {
            _title = title;
            _stringValue = stringValue;
            int intValue = _intValue;
            int.TryParse(stringValue, out intValue);
            _intValue = intValue;
        }

        public PickerViewItem(string title, int intValue)
        {
            _title = title;
            _stringValue = intValue.ToString();
            _intValue = intValue;
        }

        /// <summary>
        /// Stores both values as given, with no check that they agree.
        /// </summary>
        public PickerViewItem(string title, string stringValue, int intValue)
        {
            _title = title;
            _stringValue = stringValue;
            this._intValue = intValue;
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string StringValue
        {
            get
            {
                return _stringValue;
            }
            set
            {
                _stringValue = value;
            }
        }

        public int IntValue
        {
            get
            {
                return _intValue;
            }

            set
            {
                _intValue = value;
            }
        }

        public LocalizedTextMeshProButton Item
        {
            get
            {
                return _item;
            }

            set
            {
                _item = value;
            }
        }
    }
}
