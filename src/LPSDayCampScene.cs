/*
 * Room scene whose start-up is left entirely to LPSRoomView.Start.
 */
using UnityEngine;

public class LPSDayCampScene : LPSRoomView
{
	public override void Start ()
	{
		base.Start ();
	}
}
