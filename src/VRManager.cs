/*
 * Singleton that reads whether VR is enabled on Awake, recenters tracking and applies that choice
 * through TurnOnVR. TurnOnVR toggles VR, the VR camera control and the reticule, then sets
 * mainCam, LOSCam and UICam to a 96-degree field of view with VR, or to defaultFOV without it.
 */
using UnityEngine;
using UnityEngine.VR;

public class VRManager : MonoBehaviour
{
    static private VRManager vrManager;

    public VRCameraControl vrCamControl;
    public GameObject vrReticule;
    public bool vrEnabled;
    public float fov;

    public Camera mainCam;
    public Camera LOSCam;
    public Camera UICam;

    public float defaultFOV = 40;

    void Awake()
    {
        vrManager = this;

        vrEnabled = UnityEngine.VR.VRSettings.enabled;

        InputTracking.Recenter();

        fov = transform.GetComponent<Camera>().fieldOfView;

        if (vrEnabled)
        {
            TurnOnVR(true, 96);
        }
        else
        {
            TurnOnVR(false, defaultFOV);
        }
    }

    void TurnOnVR(bool _enabled, float _fov)
    {
        vrEnabled = _enabled;
        VRSettings.enabled = _enabled;

        vrCamControl.enabled = _enabled;
        vrReticule.SetActive(_enabled);

        mainCam.fieldOfView = _fov;
        LOSCam.fieldOfView = _fov;
        UICam.fieldOfView = _fov;

    }

    /// <summary>
    /// Returns the instance that ran Awake most recently, or null before any has run.
    /// </summary>
    public static VRManager Instance { get { return vrManager; } }

    public void RecenterVR()
    {
        InputTracking.Recenter();
    }
}
