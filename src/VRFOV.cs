using UnityEngine;

/// <summary>
/// Copies camToMatch's field of view every frame, so later changes to it are followed.
/// </summary>
public class VRFOV : MonoBehaviour {

    public Camera camToMatch;
    Camera cam;

	// Use this for initialization
	void Awake () {
        cam = gameObject.GetComponent<Camera>();

        cam.fieldOfView = camToMatch.fieldOfView;
    }
	
	// Update is called once per frame
	void Update () {
        cam.fieldOfView = camToMatch.fieldOfView;
	}
}
