/*
 * Writes a key's localized value into a TextMeshPro component. The text can be formatted with
 * arguments, upper-cased, and wrapped in bold, italic and underline tags. The component refreshes
 * on enable and on every LanguageManager.OnChange, and each property setter refreshes at once.
 * TextMeshObj fetches the component on demand, so UpdateText also works when OnEnable runs before
 * Start.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using System.Text;
using TMPro;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMeshPro))]
    public class LocalizedTextMeshPro : MonoBehaviour
    {
        [SerializeField] protected string key;
        [SerializeField] protected string[] args;

        /// <summary>
        /// Styles apply in a fixed order: caps first, then the b, i and u tags, each wrapping the
        /// previous result.
        /// </summary>
        [SerializeField] protected bool caps = false;
        [SerializeField] protected bool bold = false;
        [SerializeField] protected bool italic = false;
        [SerializeField] protected bool underlined = false;

        protected TextMeshPro textMesh;

        private void Start()
        {
            this.textMesh = this.gameObject.GetComponent<TextMeshPro>();
        }

        protected void OnEnable()
        {
            LanguageManager.OnChange += UpdateText;
            // Refreshing on enable catches up with any language change made while the component
            // was disabled and unsubscribed.
            this.UpdateText();
        }

        protected void OnDisable()
        {
            LanguageManager.OnChange -= UpdateText;
        }

        public void UpdateText()
        {
            string auxText;
            // Both branches apply the same styling. They differ only in whether Text is used as a
            // format string.
            if (args != null && args.Length > 0)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // For example, "{0} pts" with args {"12"} gives "12 pts".
                builder.AppendFormat(this.Text, args);
                auxText = builder.ToString();
                if (caps)
                {
                    // ToUpper runs before any tags are added, so the tag names stay lowercase. It
                    // follows the current culture's casing rules.
                    auxText = auxText.ToUpper();
                }
                if (bold)
                {
                    auxText = "<b>" + auxText + "</b>";
                }
                if (italic)
                {
                    auxText = "<i>" + auxText + "</i>";
                }
                if (underlined)
                {
                    // With bold, italic and underlined all on, "Hi" becomes
                    // "<u><i><b>Hi</b></i></u>".
                    auxText = "<u>" + auxText + "</u>";
                }
            }
            else {
                auxText = this.Text;
                if (caps)
                {
                    auxText = auxText.ToUpper();
                }
                if (bold)
                {
                    auxText = "<b>" + auxText + "</b>";
                }
                if (italic)
                {
                    auxText = "<i>" + auxText + "</i>";
                }
                if (underlined)
                {
                    auxText = "<u>" + auxText + "</u>";
                }
            }

            this.TextMeshObj.text = auxText;
        }

        /// <summary>
        /// Key and Args each refresh, so two updates run: the first with the new key and the old
        /// args.
        /// </summary>
        public void SetKey(string pKey, params string[] pArgs)
        {
            Key = pKey;
            Args = pArgs;
        }

        public string Key
        {
            get
            {
                return key;
            }

            set
            {
                key = value;
                UpdateText();
            }
        }
        public string[] Args
        {
            get
            {
                return args;
            }

            set
            {
                args = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Reads through Key, which returns the same stored value as key.
        /// </summary>
        public string Text
        {
            get
            {
                return LanguageManager.Singleton.GetValue(Key);
            }
        }

        public TextMeshPro TextMeshObj
        {
            get
            {
                if (this.textMesh == null)
                {
                    this.textMesh = this.gameObject.GetComponent<TextMeshPro>();
                }
                return this.textMesh;
            }
        }

        /// <summary>
        /// Each style setter rebuilds the text, so setting several styles in a row rebuilds it once
        /// per change.
        /// </summary>
        public bool Caps {
            get {
                return caps;
            }
            set {
                caps = value;
                UpdateText();
            }
        }
        public bool Bold {
            get {
                return bold;
            }
            set {
                bold = value;
                UpdateText();
            }
        }
        public bool Italic {
            get {
                return italic;
            }
            set {
                italic = value;
                UpdateText();
            }
        }
        public bool Underlined {
            get {
                return underlined;
            }
            set {
                underlined = value;
                UpdateText();
            }
        }
    }
}
