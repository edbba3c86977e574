/*
 * Room view that adds nothing to the base pet and audio setup.
 */
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

public class LPSBlytheBedroomScene : LPSRoomView
{
	public override void Start ()
	{
		base.Start ();
	}
}
