/*
 * Draws a centred horizontal row of page markers and highlights the one for the current page. Each
 * marker is a clone of _indicatorPrefab, parented under this object and kept in _indicators.
 * ReorderIndicators lays the markers out and colours them. The setters for page count, current
 * page, spacing and colours store the new value and, only when it differs from the old one,
 * rebuild or recolour the row, so callers should change the display through the properties rather
 * than the fields.
 */
using Jalvanor.Thylacine.Commons.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class PagingIndicator : MonoBehaviour
    {
        /// <summary>
        /// Template for every marker; its bounds width also sets the step between markers.
        /// </summary>
        public tk2dBaseSprite _indicatorPrefab;

        /// <summary>
        /// Serialized but hidden in the inspector, so the value persists while edits go through
        /// Spacing, which lays the row out again.
        /// </summary>
        [UnityEngine.HideInInspector]
        [SerializeField]
        private float _spacing;
        [SerializeField]
        [UnityEngine.HideInInspector]
        private int _numPages;
        [UnityEngine.HideInInspector]
        [SerializeField]
        private int _currentPage;

        [SerializeField]
        [UnityEngine.HideInInspector]
        private Color _activeColor = Color.white;
        [SerializeField]
        [UnityEngine.HideInInspector]
        private Color _inactiveColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        /// <summary>
        /// Serialized so the references to the spawned markers are kept along with this component's
        /// other data.
        /// </summary>
        [SerializeField]
        [UnityEngine.HideInInspector]
        private List<GameObject> _indicators = new List<GameObject>();

        /// <summary>
        /// Adds one marker at the local origin without laying it out, so callers run
        /// ReorderIndicators afterwards, as NumPages does.
        /// </summary>
        public void CreateIndicator()
        {
            GameObject gob = Instantiate(_indicatorPrefab.gameObject) as GameObject;
            gob.SetActive(true);
            gob.transform.parent = this.transform;
            gob.transform.localPosition = Vector3.zero;
            _indicators.Add(gob);
        }

        public void RemoveIndicator()
        {
            // Destroys the marker that PopBack returns from _indicators; NumPages only calls this
            // while the list is non-empty.
            Destroy(_indicators.PopBack());
        }

        /// <summary>
        /// Places marker i at x = (i - (n-1)/2) * (width + spacing), centring the row on this
        /// object: with 3 markers, width 1 and spacing 0.5 they land at -1.5, 0 and 1.5.
        /// CurrentPage is one-based here, so page 1 lights marker 0 and page 0 lights none.
        /// </summary>
        public void ReorderIndicators()
        {
            float spriteWidth = _indicatorPrefab.GetBounds().size.x;

            for (int i = 0; i < _indicators.Count; i++)
            {
                _indicators[i].transform.localPosition = new Vector3(0 + (i - (_indicators.Count - 1)/2.0f) * (spriteWidth + _spacing), 0, 0);
                if (i == (_currentPage - 1))
                {
                    _indicators[i].GetComponent<tk2dBaseSprite>().color = _activeColor;
                }
                else
                {
                    _indicators[i].GetComponent<tk2dBaseSprite>().color = _inactiveColor;
                }
            }
        }

        #region Properties
        public float Spacing
        {
            get
            {
                return _spacing;
            }

            set
            {
                if (_spacing != value)
                {
                    _spacing = value;
                    ReorderIndicators();
                }
            }
        }

        public int NumPages
        {
            get
            {
                return _numPages;
            }

            set
            {
                if (_numPages != value)
                {
                    _numPages = value;
                    Debug.Log("NumPages changed. Current count " + _indicators.Count + ". New count should be " + _numPages + ".");
                    // Removes markers from the end or clones new ones until the count matches,
                    // then lays the row out. A negative value empties the row, and a value equal
                    // to the marker count skips the layout.
                    if (_numPages < _indicators.Count)
                    {
                        while (_indicators.Count > _numPages && _indicators.Count > 0)
                        {
                            RemoveIndicator();
                        }
                        ReorderIndicators();
                    }
                    else if (_numPages > _indicators.Count)
                    {
                        for (int i = _indicators.Count; i < _numPages; i++)
                        {
                            CreateIndicator();
                        }
                        ReorderIndicators();
                    }
                }
            }
        }

        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }

            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    ReorderIndicators();
                }
            }
        }

        public Color ActiveColor
        {
            get
            {
                return _activeColor;
            }

            set
            {
                if (_activeColor != value) {
                    _activeColor = value;
                    ReorderIndicators();
                }
            }
        }

        public Color InactiveColor
        {
            get
            {
                return _inactiveColor;
            }
            set
            {
                if (_inactiveColor != value)
                {
                    _inactiveColor = value;
                    ReorderIndicators();
                }
            }
        }
        #endregion
    }
}
