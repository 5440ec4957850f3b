/*
 * Drives the VR camera each frame by writing into the CameraData it is given, starting from the
 * manager's previous position and rotation. Pan input moves the camera on the horizontal plane
 * relative to the eye transform, zoom input raises or lowers it, and the height is then clamped.
 * Mouse X and the right stick turn it about the vertical axis. Panning is skipped while a cutscene
 * plays, but zoom and turning still apply.
 */
using UnityEngine;
using UnityEngine.VR;
using InControl;

public class VRCameraControl : CameraControlBase
{ 
    public Transform eyeTrans;

    Quaternion originalRotation;

    /// <summary>
    /// Pan axis values between -0.25 and 0.25 produce no movement.
    /// </summary>
    const float panTolerance = 0.25f;

    public float speed = 5.0f;
    public float mouseSpeed = 1.25f;

    public Vector2 minMaxHeight = new Vector2(2, 7.5f);
    public float zoomIncrement = 0.5f;

    private Vector2 angle = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Yaw may range over ±360 degrees, while pitch is limited to ±90.
    /// </summary>
    private Vector2 minAngle = new Vector2(-360.0f, -90.0f);
    private Vector2 maxAngle = new Vector2(360.0f, 90.0f);
    private float limit = 360;

    public Vector2 rotationOffset = Vector2.zero;

    protected override void OnEnable()
    {
        originalRotation = transform.localRotation;
    }

    public override void OnUpdate(CameraData _data)
    {
        InputDevice device = InputManager.ActiveDevice;

        // Starts from last frame's pose, so each call adds only this frame's changes.
        _data.position = Manager.OldPosition;
        _data.rotation = Manager.OldRotation;

        if (!CutsceneManager.Instance.CutscenePlaying)
        {
            if (PlayerBindings.Instance.PlayerActions.pan.X < -panTolerance)
            {
                Strafe(_data, -speed * Time.deltaTime);
            }
            if (PlayerBindings.Instance.PlayerActions.pan.X > panTolerance)
            {
                Strafe(_data, speed * Time.deltaTime);
            }
            if (PlayerBindings.Instance.PlayerActions.pan.Y > panTolerance)
            {
                Fly(_data, speed * Time.deltaTime);
            }
            if (PlayerBindings.Instance.PlayerActions.pan.Y < -panTolerance)
            {
                Fly(_data, -speed * Time.deltaTime);
            }
        }

        if (PlayerBindings.Instance.PlayerActions.zoomNegative.LastValue > 0)
        {
            Zoom(_data, -zoomIncrement);
        }
        if (PlayerBindings.Instance.PlayerActions.zoomPositive.LastValue > 0)
        {
            Zoom(_data, zoomIncrement);
        }

        // Clamped after zoom; for example, a height of 7.3 plus 0.5 gives 7.8, which is stored as
        // 7.5.
        _data.position.y = Mathf.Clamp(_data.position.y, minMaxHeight.x, minMaxHeight.y);

        var x = mouseSpeed * Input.GetAxis("Mouse X");
        _data.rotation = _data.rotation * Quaternion.AngleAxis(x, Vector3.up);

        // Rebuilds the angles: pitch comes from rotationOffset.x, yaw adds RightStickX times speed
        // (full stick adds 5 degrees per call), and roll is kept from the old rotation.
        _data.rotation.eulerAngles = new Vector3(rotationOffset.x, (_data.rotation.eulerAngles.y + (float)device.RightStickX * speed), Manager.OldRotation.eulerAngles.z);
    }

    void Zoom(CameraData _data, float _yChange)
    {
        _data.position.y += _yChange;
    }

    void Strafe(CameraData _data, float dist)
    {
        Vector3 rt = eyeTrans.right * dist;
        // Zeroing y keeps the strafe on the horizontal plane even when the eye is tilted.
        rt.y = 0.0f;
        _data.position += rt;
    }

    void Fly(CameraData _data, float dist)
    {
        Vector3 step = eyeTrans.forward * dist;
        step.y = 0.0f;
        _data.position += step;
    }

    void Look(Vector2 dist)
    {

        angle += dist;

        angle.x = ClampAngle(angle.x, minAngle.x, maxAngle.x);
        angle.y = ClampAngle(angle.y, minAngle.y, maxAngle.y);

        Quaternion xQuaternion = Quaternion.AngleAxis(angle.x, Vector3.up);
        Quaternion yQuaternion = Quaternion.AngleAxis(angle.y, -Vector3.right);

        // Applied relative to the rotation captured in OnEnable.
        transform.localRotation = originalRotation * xQuaternion * yQuaternion;

    }

    float ClampAngle(float angle, float min, float max)
    {

        // Wraps by one 360 step, then clamps; for example, 370 becomes 10, and a pitch of 95
        // clamps to 90.
        if (angle < -limit)
        {
            angle += limit;
        }
        else if (angle > limit)
        {
            angle -= limit;
        }

        return Mathf.Clamp(angle, min, max);

    }

}
