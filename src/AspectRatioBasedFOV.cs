/*
 * Sets the attached camera's field of view from the screen's width-to-height ratio through an
 * inspector curve, once in Awake and again every frame so it follows resizes.
 */
using UnityEngine;
using Game;

public class AspectRatioBasedFOV : MonoBehaviour {
    [SerializeField]
    private AnimationCurve fov2Aspect;

    private Camera cam;
	// Use this for initialization
	void Awake () {
        cam = GetComponent<Camera>();

        if (!cam) return;

        cam.fieldOfView = fov2Aspect.Evaluate((float)Screen.width / (float)Screen.height);
	}

    private void Update()
    {
        var aspect = (float)Screen.width / (float)Screen.height;

        cam.fieldOfView = fov2Aspect.Evaluate(aspect);
    }
}
