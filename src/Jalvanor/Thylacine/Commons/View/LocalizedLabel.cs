/*
 * Fills a tk2d text mesh with a key's localized value, formatted with optional arguments. The text
 * is rebuilt at Start, whenever Key or Args change, and on every LanguageManager.OnChange while
 * the component is enabled. Label finds the target mesh on first use: it tries this object, then a
 * child named "label", and otherwise adds a new mesh that uses FontData.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using System.Text;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedLabel : MonoBehaviour
    {
        [SerializeField] protected string key;

        [HideInInspector]
        public tk2dFontData FontData;

        /// <summary>
        /// Format arguments. Null or empty means the localized text is shown unformatted.
        /// </summary>
        [SerializeField] protected string[] args;

        private tk2dTextMesh _label;

        void Start()
        {
            UpdateText();
        }

        void OnEnable()
        {
            LanguageManager.OnChange += UpdateText;
        }

        void OnDisable()
        {
            LanguageManager.OnChange -= UpdateText;
        }

        void Update()
        {

        }

        public string Key
        {
            get {
                return key;
            }
            set {
                key = value;
                UpdateText();
            }
        }

        public string[] Args
        {
            get {
                return args;
            }
            set {
                args = value;
                UpdateText();
            }
        }

        /// <summary>
        /// UpdateText formats whatever this returns, so a subclass can change the source text by
        /// overriding it.
        /// </summary>
        public virtual string Text
        {
            get {
                return LanguageManager.Singleton.GetValue(key);
            }
        }

        private void UpdateText()
        {
            if (this.Label != null)
            {
                // With arguments, the text acts as a format string. For example, "{0} of {1}" with
                // args {"2","5"} gives "2 of 5".
                if (args != null && args.Length > 0)
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.AppendFormat(this.Text, args);
                    this.Label.text = builder.ToString();
                }
                else {
                    this.Label.text = this.Text;
                }
                // maxChars follows the new length, so it grows and shrinks with each text.
                this.Label.maxChars = this.Label.text.Length;
            }
        }

        /// <summary>
        /// Each setter refreshes on its own, so the text is built twice: first with the new key and
        /// the old args, then with both new.
        /// </summary>
        public void SetKey(string pKey, params string[] pArgs)
        {
            Key = pKey;
            Args = pArgs;
        }

        public tk2dTextMesh Label
        {
            get
            {
                if (_label == null)
                {
                    _label = GetComponent<tk2dTextMesh>();
                    if (_label == null)
                    {
                        GameObject go = GameObjectUtil.FindChild(this.gameObject, "label");
                        if (go == null)
                        {
                            // A newly added mesh takes FontData and is committed at once. If the
                            // child "label" has no tk2dTextMesh, Label stays null and UpdateText
                            // does nothing.
                            _label = this.gameObject.AddComponent<tk2dTextMesh>();
                            _label.font = this.FontData;
                            _label.Commit();
                        }
                        else
                        {
                            _label = go.GetComponent<tk2dTextMesh>();
                        }
                    }
                }
                return _label;
            }
        }
    }
}
