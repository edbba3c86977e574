/*
 * A localized button whose text is the key's localized value formatted with one parameter. Setting
 * Param refreshes the text at once.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedButtonFormatted : LocalizedButton {

        public string param = string.Empty;

        public string Param {
            get {
                return this.param;
            }
            set
            {
                this.param = value;
                this.SetText();
            }
        }

        /// <summary>
        /// The key's value is used as a format string, with Param as {0}. For example, "Level {0}"
        /// with a Param of "3" shows "Level 3".
        /// </summary>
        protected override void SetText() {
            string text = string.Format(LanguageManager.Singleton.GetValue(key), Param);
            label.text = text;
        }
    }
}
