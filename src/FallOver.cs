/*
 * When DoFall is called, tips the object about its local X axis by angleToFall degrees over
 * fallTime seconds. A coroutine rewrites X every frame and keeps Y and Z.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallOver : MonoBehaviour 
{
	public enum FallDirection{Forwards,Backwards}
	public FallDirection fallDirection;
	public float angleToFall = 90;
	public float fallTime = 1;
	
	// Use this for initialization
	void Start () 
	{
	
	}

	public void DoFall()
	{
		StartCoroutine(FallCoroutine());
	}

	private IEnumerator FallCoroutine()
	{
		Quaternion gameObjectsXRotation = gameObject.transform.localRotation;
		float startingAngle = gameObjectsXRotation.eulerAngles.x;
		
		float endAngle = 0;
		
		float currentAngle = startingAngle;
		
		switch (fallDirection)
		{
		case FallDirection.Backwards:
			// Backwards subtracts and Forwards adds, so a start of 0 with an angle of 90 ends at
			// -90 or 90.
			endAngle = startingAngle - angleToFall;
			break;
		case FallDirection.Forwards:
			endAngle = startingAngle + angleToFall;
			break;
		}
		
		float t = 0;
		while(t < 1)
		{
			// t advances by this frame's share of fallTime, and Lerp clamps t, so the last frame
			// lands on endAngle.
			t += Time.deltaTime / fallTime;
			currentAngle = Mathf.Lerp(startingAngle, endAngle, t);
			
			Quaternion rot = gameObject.transform.localRotation;
			
			rot.eulerAngles = new Vector3(currentAngle,rot.eulerAngles.y, rot.eulerAngles.z);

			gameObject.transform.localRotation = rot;

			yield return null;
		}
	}
}
