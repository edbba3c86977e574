/*
 * Scales a tk2dTextMesh so its renderer bounds fit inside a flat desired box, mirroring
 * TMProBounds but driving the mesh's scale vector instead of a font size. Setting DesiredBounds
 * flattens the box, refits, then recenters it by anchor. Refits also run at the end of the first
 * frame and at the end of the frame after each LanguageManager.OnChange.
 */
using UnityEngine;
using System.Collections;


using Jalvanor.Thylacine.Commons.Managers;

namespace Jalvanor.Thylacine.Commons.View {

	/// <summary>
	/// Scale this Tk2dTextMesh Text to best fit inside a give bound
	/// </summary>

	[RequireComponent(typeof(tk2dTextMesh))]
	[ExecuteInEditMode()]
	public class Tk2dTextBounds : MonoBehaviour {

		[SerializeField]
		protected Bounds desiredBounds = new Bounds() {center = Vector3.zero, size = Vector3.one};

		[HideInInspector]
		public bool Controlled = false;

		[HideInInspector]
		public tk2dTextMesh textMesh;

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

		public float desiredRatio {
			get {
				return desiredBounds.size.x/desiredBounds.size.y;
			}
		}

		public float currentRatio {
			get {
				// Measured from the renderer's bounds, so the ratio reflects the mesh as currently
				// built.
				return renderer.bounds.size.x/renderer.bounds.size.y;
			}
		}

		protected IEnumerator Start() {
			yield return new WaitForEndOfFrame();
			RescaleTextToBounds();
		}

		protected void OnEnable() {
			LanguageManager.OnChange += DelayedRescale;
			textMesh = GetComponent<tk2dTextMesh>();
			Controlled = false;
		}

		protected void OnDisable() {
			LanguageManager.OnChange -= DelayedRescale;
		}

		public void DelayedRescale() {
			StartCoroutine(ScaleNextFrame());
		}

		/// <summary>
		/// Waits until the end of the frame, not just one yield as in the TMPro version.
		/// </summary>
		public IEnumerator ScaleNextFrame() {
			yield return new WaitForEndOfFrame();
			RescaleTextToBounds();
		}
		
		/// <summary>
		/// A scale x below float.Epsilon or above 999 is reset to one and the call stops, so the
		/// next refit starts from unit scale. Otherwise Commit rebuilds the mesh first so
		/// renderer.bounds matches the current text before measuring.
		/// </summary>
		public virtual void RescaleTextToBounds(){
			if(Controlled){
				return;
			}
			if(textMesh.scale.x < float.Epsilon || textMesh.scale.x > 999){
				textMesh.scale = Vector3.one;
				return;
			}

			textMesh.Commit();
			textMesh.scale = GetTextScale();
		}


		protected void OnDrawGizmos() {
			// Draws the desired bounds in the scene view.
			Gizmos.DrawWireCube(transform.position + desiredBounds.center, desiredBounds.size);
		}

		/// <summary>
		/// Same width-or-height choice as the TMPro version, but the whole scale vector is
		/// multiplied. Example: box 4x1 (ratio 4), text 2x2 (ratio 1), scale (1,1,1); 4 &lt; 1 is
		/// false, so factor 1/2 gives (0.5,0.5,0.5).
		/// </summary>
		public Vector3 GetTextScale() {
			Bounds currentBounds = renderer.bounds;
			float scaleFactor = 1;

			if(desiredRatio < currentRatio){
				scaleFactor = desiredBounds.size.x/currentBounds.size.x;
			}else{
				scaleFactor = desiredBounds.size.y/currentBounds.size.y;
			}

			return textMesh.scale * scaleFactor;
		}

		/// <summary>
		/// Same anchor offsets as the TMPro version, keyed by TextAnchor; MiddleLeft with a 4x2 box
		/// gives (2,0,0).
		/// </summary>
		private void UpdateBoundsCenter() {
			float x_extentes = desiredBounds.extents.x;
			float y_size = desiredBounds.size.y;
			switch (textMesh.anchor) {
				default:
				case TextAnchor.MiddleCenter:
					desiredBounds.center = Vector3.zero;
					break;
				case TextAnchor.LowerCenter:
					desiredBounds.center = new Vector3(0, y_size, 0);
					break;
				case TextAnchor.LowerLeft:
					desiredBounds.center = new Vector3(x_extentes, y_size, 0);
					break;
				case TextAnchor.LowerRight:
					desiredBounds.center = new Vector3(-x_extentes, y_size, 0);
					break;
				case TextAnchor.MiddleLeft:
					desiredBounds.center = new Vector3(x_extentes, 0, 0);
					break;
				case TextAnchor.MiddleRight:
					desiredBounds.center = new Vector3(-x_extentes, 0, 0);
					break;
				case TextAnchor.UpperCenter:
					desiredBounds.center = new Vector3(0, -y_size, 0);
					break;
				case TextAnchor.UpperLeft:
					desiredBounds.center = new Vector3(x_extentes, -y_size, 0);
					break;
				case TextAnchor.UpperRight:
					desiredBounds.center = new Vector3(-x_extentes, -y_size, 0);
					break;
			}
		}

		private void FitBounds() {
			desiredBounds.size = renderer.bounds.size;
		}
	}
}
