/*
 * Fits several tk2d labels to one shared scale: the smallest, by vector magnitude, of the scales
 * each would choose for its own box. Linked labels are marked Controlled so their own refits stop.
 * An out-of-range own scale resets every label to one, and with no linked labels nothing changes.
 */
using UnityEngine;

using System.Collections.Generic;


namespace Jalvanor.Thylacine.Commons.View {
	/// <summary>
	/// Scale this Tk2dTextBoundsControl Text to best fit inside a give bound
	/// </summary>


	public class Tk2dTextBoundsControl : Tk2dTextBounds {
		public List<Tk2dTextBounds> LinkedTextMeshes = new List<Tk2dTextBounds>();
		
		public override void RescaleTextToBounds(){
			if(textMesh.scale.x < 0.1f || textMesh.scale.x > 999){
				textMesh.scale = Vector3.one;
				foreach(Tk2dTextBounds tkTextMesh in LinkedTextMeshes){
					tkTextMesh.textMesh.scale = Vector3.one;
				}
				return;
			}

			if(LinkedTextMeshes.Count > 0){
				Vector3 linkedScale = GetLinkedTextScale();

				textMesh.scale = linkedScale;
				foreach(Tk2dTextBounds tkTextMesh in LinkedTextMeshes){
					tkTextMesh.textMesh.scale = linkedScale;
				}
			}
		}

		public Vector3 GetLinkedTextScale(){
			Vector3 minScale = GetTextScale();
			
			foreach(Tk2dTextBounds tkTextMesh in LinkedTextMeshes){
				Vector3 curScale = tkTextMesh.GetTextScale();
				if(minScale.magnitude > curScale.magnitude){
					minScale = curScale;
				}
				tkTextMesh.Controlled = true;
			}

			return minScale;
		}
	}
}
