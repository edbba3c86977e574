/*
 * Shows the sprite named by a key's localized value, so each language can pick its own image from
 * the sprite's collection. The image refreshes at Start, whenever Key is set, and on every
 * LanguageManager.OnChange while the component is enabled.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedImage : MonoBehaviour
    {

        [SerializeField] private string key;

        [HideInInspector]
        public tk2dFontData FontData;

        private tk2dSprite _sprite;

        void Start()
        {
            UpdateImage();
        }

        void OnEnable()
        {
            LanguageManager.OnChange += UpdateImage;
        }

        void OnDisable()
        {
            LanguageManager.OnChange -= UpdateImage;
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
                UpdateImage();
            }
        }

        public string Text
        {
            get
            {
                return LanguageManager.Singleton.GetValue(key);
            }
        }

        /// <summary>
        /// The sprite is looked up on first use. If the object has no tk2dSprite, one is added,
        /// with a warning asking for its collection to be chosen.
        /// </summary>
        public tk2dSprite Sprite
        {
            get
            {
                if (_sprite == null)
                {
                    _sprite = GetComponent<tk2dSprite>();
                    if (_sprite == null)
                    {
                        Debug.LogWarning("--LocalizedImage: a sprite has been added, please select the correct collection");
                        _sprite = this.gameObject.AddComponent<tk2dSprite>();
                    }
                }
                return _sprite;
            }
        }

        private void UpdateImage()
        {
            // A sprite without a collection is left unchanged, because there is nowhere to look
            // the name up.
            if (this.Sprite.Collection != null)
            {
                Sprite.SetSprite(this.Text);
            }
        }
    }
}
