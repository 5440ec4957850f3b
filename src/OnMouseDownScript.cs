/*
 * A mouse click on the object kicks its Rigidbody along world forward-plus-up with an impulse of
 * 5.
 */
using UnityEngine;

public class OnMouseDownScript : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	
	}
	
	void OnMouseDown()
	{
		GetComponent<Rigidbody>().AddForce((Vector3.forward + Vector3.up) * 5.0f, ForceMode.Impulse);
	}
}
