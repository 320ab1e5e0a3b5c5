/*
 * StrikerController subclass that only adds a camera, a position and a selection flag.
 */
using UnityEngine;

public class SelectTargetCS
	:StrikerController
	{
		
		public Camera diceCam;
		public Vector3 endPos1;
	
		public bool targetSelected;
		

	}
