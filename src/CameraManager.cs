/*
 * Builds the camera pose each frame from a chain of child controllers and holds the main, UI and
 * world-overlay cameras. LateUpdate copies the current transform and the audio listener position
 * into one shared CameraData. It lets every enabled controller rewrite that data in collection
 * order, then writes the result back. A static instance, an FOV zoom coroutine, and layer and
 * enable switches complete it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;


public class CameraManager : MonoBehaviour {
    
    #region Private / Protected Fields
    
    // The actual main camera
    public Transform mainPosition;
    [SerializeField] private Camera mainCamera;

    // The UI camera
    [SerializeField] private Camera uiCamera;

    // Camera that renders UI objects in the 3D world
    [SerializeField] private Camera uiWorldOverlayCamera;
    
    /// <summary>
    /// Set in Awake with no duplicate check, so the last manager to wake is the one returned.
    /// </summary>
    private static CameraManager instance;
    [SerializeField] private Transform audioListener;
    private List<CameraControlBase> cameraControllers = new List<CameraControlBase>();
    
    /// <summary>
    /// Snapshot of the pose before controllers run this frame, exposed through OldPosition and
    /// OldRotation.
    /// </summary>
    private Vector3 oldPosition = Vector3.zero;
    private Quaternion oldRotation = Quaternion.identity;
    private Vector3 oldAudioPosition = Vector3.zero;
    /// <summary>
    /// A single instance is reused every frame and passed to each controller in turn, so a
    /// controller sees the changes made by the ones before it.
    /// </summary>
    private CameraData data = new CameraData();
    private float originalFOV = 90;
    
    #endregion
    

    #region Unity Methods

    private void Awake() {
        // Includes inactive children, so controllers that are disabled at start are still listed
        // and take part once enabled.
        GetComponentsInChildren<CameraControlBase>(true, cameraControllers);

        originalFOV = mainCamera.fieldOfView;

        instance = this;

        // Detached from the hierarchy so that it moves only when LateUpdate writes its position.
        audioListener.SetParent(null);
    }

    /// <summary> LateUpdate is called after all Update functions have been called.
    /// LateUpdate is always called after Update. </summary>
    private void LateUpdate() {
        oldPosition = mainPosition.position;
        oldRotation = mainPosition.rotation;
        oldAudioPosition = audioListener.position;

        data.position = oldPosition;
        data.rotation = oldRotation;
        data.audioPosition = oldAudioPosition;

        for (int i = 0; i < cameraControllers.Count; ++i) {
            CameraControlBase _controller = cameraControllers[i];

            // The null check covers controllers destroyed after collection, since Unity objects
            // compare equal to null once destroyed.
            if (_controller == null || cameraControllers[i].enabled == false)
                continue;

            _controller.OnUpdate(data);
        }

        // Written back even if no controller changed anything; the listener's rotation follows the
        // camera's rotation.
        mainPosition.position = data.position;
        mainPosition.rotation = data.rotation;
        audioListener.position = data.audioPosition;
        audioListener.rotation = data.rotation;


    }

    #endregion


    public IEnumerator FOVZoom(float _newFOV, float _zoomTime = 1) {
        float t = 0;
        // Mathf.Lerp clamps t, so the final step lands exactly on the target even when t passes 1;
        // one step runs per yielded frame.
        float startingFOV = Cam.fieldOfView;
        float FOVZoomSpeed = Time.fixedDeltaTime / _zoomTime;
        while (t < 1) {
            t += FOVZoomSpeed;

            Cam.fieldOfView = Mathf.Lerp(startingFOV, _newFOV, t);

            yield return null;
        }
	}

    /// <summary>
    /// The values set here become the starting pose for the next LateUpdate, so enabled controllers
    /// can still override them.
    /// </summary>
    public void SetCameraPositionRotation(Vector3 _position, Quaternion _rotation) {
        mainPosition.position = _position;
        mainPosition.rotation = _rotation;
    }
    
    
    #region Properties

    public Vector3 OldPosition { get { return oldPosition; } }
    public Quaternion OldRotation { get { return oldRotation; } }
    public Camera Cam { get { return mainCamera; } }
    public Camera UICamera { get { return uiCamera; } }
    public Camera UIWorldOverlayCamera { get { return uiWorldOverlayCamera; } }

    public float OriginalFOV { get { return originalFOV; } }

    public void ShowUIWorldLayer() {
        if (mainCamera != null)
            mainCamera.ShowLayer("UIWorld");
    }

    public void HideUIWorldLayer() {
        if (mainCamera != null)
            mainCamera.HideLayer("UIWorld");
    }

    /// <summary>
    /// Write-only; the UI camera is not affected.
    /// </summary>
    public bool GameCamerasEnabled {
        set {
            if (mainCamera != null)
                mainCamera.enabled = value;
            if (uiWorldOverlayCamera != null)
                uiWorldOverlayCamera.enabled = value;
        }
    }

    public static CameraManager Instance { get { return instance; } }

    #endregion
}
