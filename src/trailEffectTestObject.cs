/*
 * Circles the object around its starting local position in X and Z with radius width, bobbing in Y
 * by height at wiggleFreq times the circling rate.
 */
using UnityEngine;

public class trailEffectTestObject : MonoBehaviour 
{
	public Vector3 centerPosition;
	public float localTime;
	public float speed = 0.5f;
	public float width = 5;
	public float height = 1;
	public float wiggleFreq = 4;

	// Use this for initialization
	void Start () 
	{
		centerPosition = transform.localPosition;
	}

	// Update is called once per frame
	void Update () 
	{
		// At a speed of 0.5, one full circle takes about 12.6 seconds (2π / 0.5).
		localTime = localTime + (Time.deltaTime * speed);
		
		Vector3 result = Vector3.zero;
		
		result.x = Mathf.Sin(localTime) * width;
		result.z = Mathf.Cos(localTime) * width;
		result.y = Mathf.Sin(localTime * wiggleFreq) * height;
		
		transform.localPosition = result + centerPosition;
	}
}
