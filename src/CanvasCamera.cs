/*
 * Sets its Camera as the world camera for the canvases held by CanvasCameraManager. Together with
 * that manager's Awake, this makes the assignment happen whichever of the two wakes first.
 */
using UnityEngine;

public class CanvasCamera : MonoBehaviour
{
    #region private/protected properties

    [SerializeField]
    private bool updateCamOnStart;

    private Camera cam;

    private static CanvasCamera instance;

    #endregion
	#region unity methods
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
        instance = this;
        cam = this.GetComponent<Camera>();

        if (!cam)
            return;

        // Runs only if the manager woke first and the flag is set; when the manager wakes later,
        // it pushes this camera itself without checking the flag.
        if (CanvasCameraManager.Instance && updateCamOnStart)
        {
            CanvasCameraManager.Instance.SetCanvasCamera(cam);
        }


	}
	#endregion

    #region properties
    public Camera Cam { get { return cam; } }
    public static CanvasCamera Instance { get { return instance; } }
    #endregion
}
