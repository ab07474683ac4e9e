/*
 * Sprite subclass whose CustomUpdate runs gravity, tile, task, path, lighting and camera steps in
 * that order.
 */
using UnityEngine;

public class Blob : Sprite {

	// Use this for initialization
	void Start () {
		init ();
	}


	public void init()
	{
		Init ();
		

	}

	public override void CustomUpdate()
	{
		ApplyGravity ();
		CalculateSpritesTile ();
		DoTasks ();
		FollowPath ();
		ApplyLightingColor ();
		UpdateForCameraPosition ();

	}
}
