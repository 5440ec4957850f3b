/*
 * Turns the object every frame to match either the shared billboard reference's forward or, when
 * no reference exists, the main camera's orientation.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	Camera m_Camera;
	Transform transformToFace;

	void Start()
	{
		m_Camera = Camera.main;
		if (BillBoardTransform.Instance != null)
			transformToFace = BillBoardTransform.Instance.gameObject.transform;
	}

	void LateUpdate()
	{
		if (BillBoardTransform.Instance != null)
		{
			transform.forward = BillBoardTransform.Instance.gameObject.transform.forward;
		}
		else
		{
			// Aiming at a point along the camera's forward, with the camera's up, copies the
			// camera's rotation instead of pointing at the camera's position.
			transform.LookAt (transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up); 
		}
	}
}
