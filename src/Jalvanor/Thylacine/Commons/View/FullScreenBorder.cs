/*
 * Sizes a sliced sprite so that it reaches the screen's upper right corner. It reads that corner's
 * position from a camera anchor under the main camera, once, at Start.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    [RequireComponent(typeof(tk2dSlicedSprite)), ExecuteInEditMode]
    public class FullScreenBorder : MonoBehaviour
    {

        protected virtual void Start()
        {
            // Look for the child TK2DCameraAnchor located at screen's upper right corner
            tk2dCameraAnchor anchor = this.GetUpperRightAnchor();
            // Width and height are the anchor's local x and y, each scaled by
            // ResourceManager.TARGET_HEIGHT. For example, a local position of (0.8, 0.5) with a
            // TARGET_HEIGHT of 640 gives dimensions of (512, 320).
            this.gameObject.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2((anchor.transform.localPosition.x * Managers.ResourceManager.TARGET_HEIGHT), (anchor.transform.localPosition.y * Managers.ResourceManager.TARGET_HEIGHT));
        }

        /// <summary>
        /// Returns the first anchor under the main camera whose anchor point is UpperRight, taken
        /// in GetComponentsInChildren order, or null if there is none.
        /// </summary>
        protected tk2dCameraAnchor GetUpperRightAnchor()
        {
            tk2dCameraAnchor[] i_Anchors = UnityEngine.Camera.main.GetComponentsInChildren<tk2dCameraAnchor>();
            for (int i = 0; i < i_Anchors.Length; i++)
            {
                if (i_Anchors[i].AnchorPoint == tk2dBaseSprite.Anchor.UpperRight)
                {
                    return i_Anchors[i];
                }
            }
            return null;
        }
    }

}
