/*
 * Lets a cutscene take over the camera pose by following a given transform, then restores the
 * earlier pose and zoom. StartCutscene snapshots the camera transform and the input controller's
 * zoom. SetCutsceneTransform turns following on. EndCutscene restores whichever parts are
 * requested and normally disables the component. While enabled, OnUpdate replaces the pose in the
 * manager's shared frame data.
 */
using UnityEngine;


public class CutsceneCam : CameraControlBase {

    private static CutsceneCam instance;
    
    public LookAtPointCam inputController;

    private Transform followTransform;

    private float zoom = 0;
    private float originalZoom = 0;

    private Vector3 initialPosition = Vector3.zero;
    private Quaternion initialRotation = Quaternion.identity;

    protected override void Awake() {
        base.Awake();
        instance = this;
    }

    public void StartCutscene() {
        // Must run before EndCutscene or ResetCameraTransform; otherwise they restore position
        // zero, identity rotation and zoom 0.
        originalZoom = inputController.CurrentZoom;

        initialPosition = Manager.mainPosition.position;
        initialRotation = Manager.mainPosition.rotation;
    }

    /// <summary>
    /// Writes the camera transform directly; once this controller is disabled, the manager's next
    /// LateUpdate starts from the restored pose.
    /// </summary>
    public void EndCutscene(bool _resetPosition = true, bool _resetRotation = true, bool _resetZoom = true, bool _keepCutsceneCamera = false) {
        if (_resetZoom)
            inputController.CurrentZoom = originalZoom;

        if (_resetPosition)
            Manager.mainPosition.position = initialPosition;

        if (_resetRotation)
            Manager.mainPosition.rotation = initialRotation;

        if (!_keepCutsceneCamera)
            DisableCutsceneCamera();
    }

    public void DisableCutsceneCamera() {
        followTransform = null;
        enabled = false;
    }

    public void ResetCameraTransform() {
        Manager.mainPosition.position = initialPosition;
        Manager.mainPosition.rotation = initialRotation;
    }

    /// <summary>
    /// Zoom reports this stored value; SetTargetZoom does not change it.
    /// </summary>
    public void SetZoom(float _zoom) {
        zoom = _zoom;

        inputController.CurrentZoom = _zoom;
    }

    public void SetTargetZoom(float _zoom) {
        inputController.TargetZoom = _zoom;
    }

    protected void Update() {
        // Disables itself when there is nothing to follow, including when the followed transform
        // has been destroyed.
        if (followTransform == null) {
            enabled = false;
            return;
        }
    }

    public override void OnUpdate(CameraData _data) {
        if (followTransform != null) {
            _data.position = followTransform.position;
            _data.rotation = followTransform.rotation;
            // The audio listener is moved to the camera position.
            _data.audioPosition = _data.position;
        }
    }

    public void SetCutsceneTransform(Transform _transform) {
        followTransform = _transform;
        // Passing null turns following off.
        enabled = followTransform != null;
    }

    public void SetRotationY(float _rotationY) {
        inputController.SetRotationY(_rotationY);
    }

    public static CutsceneCam Instance { get { return instance; } }
    public float Zoom { get { return zoom; } }
}
