/*
 * Holds four margins, entered in pixels in the inspector, and hands them out either as pixels or
 * as world units. Every getter truncates the stored float to an int first. The Raw getters return
 * that truncated pixel value, and the others pass it through GeneralUtil.PixelsToUnits. The
 * setters store their value unchanged in the pixel field, so reading back through the same
 * property returns the converted value, not the value that was written.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class GameObjectMargins : MonoBehaviour
    {

        /// <summary>
        /// Margins in pixels. The fractional part is dropped on every read, so a stored 4.7 reads
        /// back as 4.
        /// </summary>
        [SerializeField] private float leftMargin;
        [SerializeField] private float topMargin;
        [SerializeField] private float rightMargin;
        [SerializeField] private float bottomMargin;

        public float MarginLeft {
            get {
                return Util.GeneralUtil.PixelsToUnits((int)leftMargin);
            }
            set {
                leftMargin = value;
            }
        }

        public float RawMarginLeft {
            get {
                return ((int)leftMargin);
            }
        }

        public float MarginTop {
            get {
                return Util.GeneralUtil.PixelsToUnits((int)topMargin);
            }
            set {
                topMargin = value;
            }
        }

        public float RawMarginTop {
            get {
                return ((int)topMargin);
            }
        }

        public float MarginRight {
            get{
                return Util.GeneralUtil.PixelsToUnits((int)rightMargin);
            }
            set {
                rightMargin = value;
            }
        }

        public float RawMarginRight {
            get {
                return ((int)rightMargin);
            }
        }

        public float MarginBottom {
            get {
                return Util.GeneralUtil.PixelsToUnits((int)bottomMargin);
            }
            set {
                bottomMargin = value;
            }
        }

        public float RawMarginBottom {
            get {
                return ((int)bottomMargin);
            }
        }

        /// <summary>
        /// Truncation happens after the addition. With left and right both 2.6, this converts 5
        /// pixels, while RawMarginLeft plus RawMarginRight gives 4.
        /// </summary>
        public float MarginWidth {
            get {
                return Util.GeneralUtil.PixelsToUnits((int)(leftMargin + rightMargin));
            }
        }

        public float RawMarginWidth {
            get {
                return ((int)(leftMargin + rightMargin));
            }
        }

        public float MarginHeight {
            get {
                return Util.GeneralUtil.PixelsToUnits((int)(topMargin + bottomMargin));
            }
        }

        public float RawMarginHeight {
            get {
                return ((int)(topMargin + bottomMargin));
            }
        }

        /// <summary>
        /// Left, top, right and bottom map to x, y, z and w, in the same order for both get and
        /// set.
        /// </summary>
        public Vector4 Margins {
            get {
                return new Vector4(Util.GeneralUtil.PixelsToUnits((int)leftMargin), Util.GeneralUtil.PixelsToUnits((int)topMargin), Util.GeneralUtil.PixelsToUnits((int)rightMargin), Util.GeneralUtil.PixelsToUnits((int)bottomMargin));
            }
            set {
                leftMargin = value.x;
                topMargin = value.y;
                rightMargin = value.z;
                bottomMargin = value.w;
            }
        }

        /// <summary>
        /// Same component order as Margins, with each value in truncated pixels instead of units.
        /// </summary>
        public Vector4 RawMargins {
            get {
                return new Vector4(RawMarginLeft, RawMarginTop, RawMarginRight, RawMarginBottom);
            }
        }
    }
}
