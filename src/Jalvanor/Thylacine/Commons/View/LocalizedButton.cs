using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedButton : MonoBehaviour
    {
        /// <summary>
        /// reference to the sprite element used to draw the button background
        /// </summary>
        public tk2dSprite background;

        /// <summary>
        /// reference to the textMesh element used to draw the text
        /// </summary>
        public tk2dTextMesh label;

        /// <summary>
        /// key associated to the text we want to show
        /// </summary>
        public string key;

        void Start()
        {
            this.SetText();
        }

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled buttons out of
        /// language changes, and ExecuteInEditMode makes this happen in the editor too.
        /// </summary>
        void OnEnable()
        {
            LanguageManager.OnChange += SetText;
        }

        void OnDisable()
        {
            LanguageManager.OnChange -= SetText;
        }

        public void UpdateText(string key)
        {
            this.key = key;
            this.SetText();
        }

        /// <summary>
        /// Looks the text up again on every call, so a language change takes effect straight away.
        /// </summary>
        protected virtual void SetText()
        {
            label.text = LanguageManager.Singleton.GetValue(key);
        }

    }

}
