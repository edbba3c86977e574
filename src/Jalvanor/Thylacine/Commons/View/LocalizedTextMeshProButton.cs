/*
 * Keeps a button's localized label settings (key, args, caps, bold, italic, underlined) in step
 * with a LocalizedTextMeshPro found on this object or its children, and shows a disabled state by
 * halving label and sprite opacity. Start looks up the components and pushes every serialized
 * setting to the label, and each property setter later forwards its own change straight away.
 * Component references live in hidden serialized fields and are looked up again whenever they are
 * null. Because of ExecuteInEditMode, Start and these setters also run in the editor.
 */
using UnityEngine;
using TMPro;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedTextMeshProButton : MonoBehaviour
    {
         #region Fields - Unity Editor

        [SerializeField]
        protected string key;

        [SerializeField]
        protected string[] args;

        [SerializeField]
        protected bool caps;

        [SerializeField]
        protected bool bold;

        [SerializeField]
        protected bool italic;

        [SerializeField]
        protected bool underlined;
        
        /// <summary>
        /// Hidden but serialized, so the reference is saved with the object; the getters below
        /// still look it up again when it is null.
        /// </summary>
        [SerializeField, HideInInspector]
        private LocalizedTextMeshPro _textMesh;

        [SerializeField, HideInInspector]
        private tk2dBaseSprite _baseSprite;

        [HideInInspector, SerializeField]
        private tk2dUIItem _uiItem;
        #endregion

        #region Fields
        /// <summary>
        /// Starts as true. The Enabled setter compares against this value, so only a real change
        /// touches the UI item and the alphas.
        /// </summary>
        [HideInInspector, SerializeField]
        private bool _enabled = true;
        #endregion


        #region MonoBehaviour methods
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // Replaces any serialized references with fresh lookups, searching this object and its
            // children for the label and only this object for the sprite and UI item.
            _textMesh = GetComponentInChildren<LocalizedTextMeshPro>();
            _baseSprite = GetComponent<tk2dBaseSprite>();
            _uiItem = GetComponent<tk2dUIItem>();

            Enabled = _enabled;

            // Pushes every serialized setting to the label in one pass, so edits made in the
            // inspector show up when Start runs.
            LocalizedTextMesh.Key = key;
            LocalizedTextMesh.Args = args;
            LocalizedTextMesh.Caps = caps;
            LocalizedTextMesh.Bold = bold;
            LocalizedTextMesh.Italic = italic;
            LocalizedTextMesh.Underlined = underlined;

        }

        protected virtual void OnDestroy()
        {
        }



        protected virtual void Update()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
        #endregion

        #region Properties - LocalizedTextMeshProButton
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Assigning the current value does nothing, so colors changed elsewhere are left
                // untouched.
                if (_enabled != value)
                {
                    _enabled = value;
                    // UIItem and BaseSprite come from GetComponent on this object, so a missing
                    // component gives a null and then an exception here or below.
                    UIItem.enabled = _enabled;
                    if (_enabled)
                    {
                        // Color is a struct, so it is copied, its alpha changed and then assigned
                        // back; red, green and blue are kept, for example (1, 0.2, 0.2, 0.5)
                        // becomes (1, 0.2, 0.2, 1).
                        Color cTextMesh = TextMesh.color;
                        cTextMesh.a = 1;

                        TextMesh.color = cTextMesh;

                        Color cSprite = BaseSprite.color;
                        cSprite.a = 1;

                        BaseSprite.color = cSprite;
                    }
                    else
                    {
                        Color cTextMesh = TextMesh.color;
                        // The disabled look is half opacity, so (1, 1, 1, 1) becomes (1, 1, 1,
                        // 0.5).
                        cTextMesh.a = 0.5f;

                        TextMesh.color = cTextMesh;

                        Color cSprite = BaseSprite.color;
                        cSprite.a = 0.5f;

                        BaseSprite.color = cSprite;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the key and forwards it at once, so the label updates without waiting for Start;
        /// Args works the same way.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;

                LocalizedTextMesh.Key = key;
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

                LocalizedTextMesh.Args = args;
            }
        }

        /// <summary>
        /// Lazy lookup: returns null if no LocalizedTextMeshPro exists on this object or its
        /// children, and every forwarding setter would then throw.
        /// </summary>
        public LocalizedTextMeshPro LocalizedTextMesh
        {
            get
            {

                if (_textMesh == null)
                {
                    _textMesh = GetComponentInChildren<LocalizedTextMeshPro>();
                }

                return _textMesh;
            }

            set
            {
                _textMesh = value;
            }

        }

        /// <summary>
        /// Reaches the TextMeshPro through the localized label's TextMeshObj. The result of the
        /// lookup is not checked, so a missing label throws here.
        /// </summary>
        public TextMeshPro TextMesh
        {
            get
            {
                if (_textMesh == null)
                {
                    _textMesh = GetComponentInChildren<LocalizedTextMeshPro>();
                }

                return _textMesh.TextMeshObj;
            }
        }

        public tk2dBaseSprite BaseSprite
        {
            get
            {
                if (_baseSprite == null)
                {
                    _baseSprite = GetComponent<tk2dBaseSprite>();
                }

                return _baseSprite;
            }
            // Lets a caller supply the sprite that Enabled fades instead of the one found on this
            // object.
            set
            {
                _baseSprite = value;
            }
        }

        public tk2dUIItem UIItem
        {
            get
            {
                if (_uiItem == null)
                {
                    _uiItem = GetComponent<tk2dUIItem>();
                }

                return _uiItem;
            }
        }

        /// <summary>
        /// Caps, Bold, Italic and Underlined each store their flag and pass it to the label
        /// straight away.
        /// </summary>
        public bool Caps
        {
            get
            {
                return caps;
            }
            set
            {
                caps = value;

                LocalizedTextMesh.Caps = caps;
            }
        }

        public bool Bold
        {
            get
            {
                return bold;
            }
            set
            {
                bold = value;

                LocalizedTextMesh.Bold = bold;
            }
        }

        public bool Italic
        {
            get
            {
                return italic;
            }
            set
            {
                italic = value;

                LocalizedTextMesh.Italic = italic;
            }
        }

        public bool Underlined
        {
            get
            {
                return underlined;
            }
            set
            {
                underlined = value;

                LocalizedTextMesh.Underlined = underlined;
            }
        }

        #endregion
	}
}
