using UnityEngine;
using TMPro;

using System.Collections.Generic;


namespace Jalvanor.Thylacine.Commons.View {
	/// <summary>
	/// Scale this TMProBoundsControl Text to best fit inside a give bound
	/// </summary>


	public class TMProBoundsControl : TMProBounds {
		public List<TMProBounds> LinkedTextMeshes = new List<TMProBounds>();
		
		public override void RescaleTextToBounds(){
			// An out-of-range font size resets the whole group to 1 and skips fitting for this
			// pass.
			if(textMesh.fontSize < 0.1f || textMesh.fontSize > 999){
				textMesh.fontSize = 1;
				foreach(TMProBounds tkTextMesh in LinkedTextMeshes){
					tkTextMesh.textMesh.fontSize = 1;
				}
				return;
			}

			// With no linked labels, this label's font size is left unchanged.
			if(LinkedTextMeshes.Count > 0){
				float linkedScale = GetLinkedTextScale();
				// An undefined scale, such as an empty label in a zero-size box, leaves the sizes.
				if(float.IsNaN(linkedScale)){
					return;
				}

				textMesh.fontSize = linkedScale;
				foreach(TMProBounds tkTextMesh in LinkedTextMeshes){
					tkTextMesh.textMesh.fontSize = linkedScale;
				}
			}
		}

		/// <summary>
		/// Takes the smallest scale of this label and its links so every label in the group fits.
		/// It also marks each link Controlled, so their own refits stop.
		/// </summary>
		public float GetLinkedTextScale(){
			float minScale = GetTextScale();
			
			foreach(TMProBounds tkTextMesh in LinkedTextMeshes){
				float curScale = tkTextMesh.GetTextScale();
				if(minScale > curScale){
					minScale = curScale;
				}
				tkTextMesh.Controlled = true;
			}

			return minScale;
		}
	}
}
