/*
 * Resizes a TextMeshPro label's font so the rendered text fits inside a flat desired box without
 * changing its aspect ratio. Setting DesiredBounds zeroes the box depth, refits the font, then
 * moves the box center to suit the text anchor. Refits also run at the end of the first frame and
 * one frame after each LanguageManager.OnChange, via DelayedRescale. While Controlled is set,
 * RescaleTextToBounds leaves the font size alone.
 */
using UnityEngine;
using System.Collections;
using TMPro;

using Jalvanor.Thylacine.Commons.Managers;

namespace Jalvanor.Thylacine.Commons.View {

	/// <summary>
	/// Scale this TMPro Text to best fit inside a give bound
	/// </summary>

	[RequireComponent(typeof(TextMeshPro))]
	[ExecuteInEditMode()]
	public class TMProBounds : MonoBehaviour {

		[SerializeField]
		protected Bounds desiredBounds = new Bounds() {center = Vector3.zero, size = Vector3.zero};

		[HideInInspector]
		public bool Controlled = false;

		[HideInInspector]
		public TextMeshPro textMesh;

		public Bounds DesiredBounds {
			get {
				return desiredBounds;
			}
			set {
				// make the bounds plane
				desiredBounds = value;
				Vector3 size = desiredBounds.size;
				size.z = 0;
				desiredBounds.size = size;
				
				// apply changes
				RescaleTextToBounds();
				UpdateBoundsCenter();
			}
		}

		/// <summary>
		/// Width over height of the box; a zero height gives infinity, or NaN if the width is zero
		/// too, and that value decides GetTextScale's branch.
		/// </summary>
		public float desiredRatio {
			get {
				return desiredBounds.size.x/desiredBounds.size.y;
			}
		}

		public float currentRatio {
			get {
				return textMesh.bounds.size.x/textMesh.bounds.size.y;
			}
		}

		protected IEnumerator Start() {
			yield return new WaitForEndOfFrame();
			RescaleTextToBounds();
		}

		/// <summary>
		/// The mesh is fetched here so it exists before Start's refit; pairing this subscription
		/// with the one in OnDisable keeps disabled labels off the language event.
		/// </summary>
		protected void OnEnable() {
			LanguageManager.OnChange += DelayedRescale;
			textMesh = GetComponent<TextMeshPro>();
			Controlled = false;
		}

		protected void OnDisable() {
			LanguageManager.OnChange -= DelayedRescale;
		}

		public void DelayedRescale() {
			StartCoroutine(ScaleNextFrame());
		}

		public IEnumerator ScaleNextFrame() {
			yield return null;
			RescaleTextToBounds();
		}
		
		public virtual void RescaleTextToBounds(){
			float scale = GetTextScale();

			if(Controlled){
				return;
			}
			// An infinite or undefined result (e.g. zero-size text bounds, or zero-size text in a
			// zero-size box) or one outside 0.1..999 keeps the current font size.
			if( float.IsNaN(scale) ||
				scale == float.PositiveInfinity || 
				scale == float.NegativeInfinity || 
				scale < 0.1f ||
				scale > 999){
					Debug.Log("!rescaling to " + scale, this);
					scale = textMesh.fontSize;
				}else{
					scale = GetTextScale();
				}

			textMesh.fontSize = scale;
		}

		protected void OnDrawGizmos() {
			// Draws the desired bounds in the scene view.
			Gizmos.DrawWireCube(transform.position + desiredBounds.center, desiredBounds.size);
		}

		/// <summary>
		/// Scales by whichever side binds: if the box is relatively narrower than the text, widths
		/// are matched, otherwise heights. Example: box 2x2 (ratio 1), text 4x1 (ratio 4), font 10;
		/// 1 &lt; 4, so factor 2/4 = 0.5 and font 5, giving text 2x0.5.
		/// </summary>
		public float GetTextScale() {
			Bounds currentBounds = textMesh.bounds;
			float scaleFactor = 1;

			if(desiredRatio < currentRatio){
				scaleFactor = desiredBounds.size.x/currentBounds.size.x;
			}else{
				scaleFactor = desiredBounds.size.y/currentBounds.size.y;
			}

			return textMesh.fontSize * scaleFactor;
		}

		/// <summary>
		/// Offsets the box center from the pivot by anchor, e.g. BottomLeft with a 4x2 box gives
		/// (2,2,0); unlisted anchors take the zero center. The fit uses only the size, so moving
		/// the center afterwards leaves the scale unchanged.
		/// </summary>
		private void UpdateBoundsCenter() {
			float x_extentes = desiredBounds.extents.x;
			float y_size = desiredBounds.size.y;
			switch (textMesh.anchor) {
				default:
				case AnchorPositions.Center:
					desiredBounds.center = Vector3.zero;
					break;
				case AnchorPositions.Bottom:
					desiredBounds.center = new Vector3(0, y_size, 0);
					break;
				case AnchorPositions.BottomLeft:
					desiredBounds.center = new Vector3(x_extentes, y_size, 0);
					break;
				case AnchorPositions.BottomRight:
					desiredBounds.center = new Vector3(-x_extentes, y_size, 0);
					break;
				case AnchorPositions.Left:
					desiredBounds.center = new Vector3(x_extentes, 0, 0);
					break;
				case AnchorPositions.Right:
					desiredBounds.center = new Vector3(-x_extentes, 0, 0);
					break;
				case AnchorPositions.Top:
					desiredBounds.center = new Vector3(0, -y_size, 0);
					break;
				case AnchorPositions.TopLeft:
					desiredBounds.center = new Vector3(x_extentes, -y_size, 0);
					break;
				case AnchorPositions.TopRight:
					desiredBounds.center = new Vector3(-x_extentes, -y_size, 0);
					break;
				case AnchorPositions.BaseLine:
					desiredBounds.center = new Vector3(x_extentes, y_size/2, 0);
					break;
			}
		}

		/// <summary>
		/// Copies the text's current size into the box, keeping its center.
		/// </summary>
		private void FitBounds() {
			desiredBounds.size = textMesh.bounds.size;
		}
	}
}
