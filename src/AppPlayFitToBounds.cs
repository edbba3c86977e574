/*
 * Each frame, moves this object to the midpoint of one edge of _boundObject's renderer bounds
 * while keeping its own z.
 */
using UnityEngine;

public class AppPlayFitToBounds : MonoBehaviour
{
	public GameObject _boundObject;
	public AnchorPosition _anchorPosition;
	
    protected void Start()
    {
    	if(_boundObject.renderer == null)
   			Debug.LogError("bound object requires a renderer to be attached");
   		FitToBounds();
    }
	
    void Update()
    {
  	  	FitToBounds();
    }

  	private void FitToBounds() {
	    Bounds b = _boundObject.renderer.bounds;
	    Vector3 newPos;
 			
	 	// Example: bounds centered at (0, 0) with extents (2, 1) and Right give (2, 0); any
	 	// unlisted value falls back to the top edge.
	 	switch(_anchorPosition) {
	 		case AnchorPosition.Top:
	 			newPos = b.center + new Vector3(0, b.extents.y);
	 			break;
			case AnchorPosition.Bottom:
	 			newPos = b.center + new Vector3(0, -b.extents.y);
	 			break;
 			case AnchorPosition.Left:
 				newPos = b.center + new Vector3(-b.extents.x, 0);
 				break;
			case AnchorPosition.Right:
 				newPos = b.center + new Vector3(b.extents.x, 0);
 				break;
 			default:
 				newPos = b.center + new Vector3(0, b.extents.y);
 				break;
	 	}
	 	
 		newPos.z = transform.position.z;
		transform.position = newPos;
 	}
 		
 	public enum AnchorPosition
 	{
		Top, Right, Bottom, Left
	}
}
