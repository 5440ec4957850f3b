/*
 * Free-fly debug camera that writes position, rotation and audio position straight into the
 * frame's camera data. With the right mouse button held, W/S, A/D and Q/E fly along the camera's
 * forward, right and up axes with growing speed, and mouse drag turns the view. Otherwise the pan
 * binding slides the camera over the horizontal plane. On disable it hands the current pose back
 * to a LookAtPointCam on the same object.
 */
using UnityEngine;
using Game;

//[DisallowMultipleComponent]
public class DebugCam : CameraControlBase
{
    /// <summary>
    /// Fly speed carried between frames; reset to 0 when no fly key is held.
    /// </summary>
    private float currentSpeed;
    /// <summary>
    /// Dead zone for the pan binding axes.
    /// </summary>
    private const float panTolerance = 0.25f;

    public float normalSpeed = 10f;
    public float fastMultiplier = 2.5f;
    public float acceleration = 2f;

    public float rotationSpeed = 10f;
    Vector3 lastScreenPos = Vector3.zero;
    Vector3 lastOffset = Vector3.zero;

    private static DebugCam instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void OnUpdate(CameraData _data)
    {
        _data.position = DoPosition(Manager.OldPosition);
        _data.rotation = DoRotation(Manager.OldRotation);
        _data.audioPosition = _data.position;
    }

    Vector3 DoPosition(Vector3 _current)
    {
        if (Input.GetMouseButton(1))
        {
            bool w = Input.GetKey(KeyCode.W);
            bool a = Input.GetKey(KeyCode.A);
            bool s = Input.GetKey(KeyCode.S);
            bool d = Input.GetKey(KeyCode.D);
            bool q = Input.GetKey(KeyCode.Q);
            bool e = Input.GetKey(KeyCode.E);

            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            if (!a && !d && !w&& !s && !q && !e)
            {
                currentSpeed = 0f;
            }
            else
            {
                // Speed restarts at normalSpeed and grows by acceleration times fixedDeltaTime
                // each frame a key is held: normalSpeed 10, acceleration 2 and fixedDeltaTime 0.02
                // give 10.04 on the first frame.
                currentSpeed = Mathf.Max(currentSpeed, normalSpeed);
                currentSpeed += Time.fixedDeltaTime * acceleration;
            }

            // The per-frame step uses fixedDeltaTime, so it is the same length whatever the frame
            // rate: 10.04 × 0.02 is about 0.2 units, or 0.5 with shift at fastMultiplier 2.5.
            float movementMultiplier = currentSpeed * (shift ? fastMultiplier : 1f) * Time.fixedDeltaTime;

            if (w)
            {
                _current += Manager.mainPosition.forward * movementMultiplier;
            }
            if (s)
            {
                _current += Manager.mainPosition.forward * movementMultiplier * -1f;
            }
            if (a)
            {
                _current += Manager.mainPosition.right * movementMultiplier * -1f;
            }
            if (d)
            {
                _current += Manager.mainPosition.right * movementMultiplier;
            }
            if (q)
            {
                _current += -Manager.mainPosition.up * movementMultiplier;
            }
            if (e)
            {
                _current += Manager.mainPosition.up * movementMultiplier;
            }
        }
        else
        {
            bool forward = PlayerBindings.Instance.PlayerActions.pan.Y > panTolerance;
            bool left = PlayerBindings.Instance.PlayerActions.pan.X < -panTolerance;
            bool back = PlayerBindings.Instance.PlayerActions.pan.Y < -panTolerance;
            bool right = PlayerBindings.Instance.PlayerActions.pan.X > panTolerance;

            // Forward and right are flattened and renormalised so panning stays on the horizontal
            // plane at the same speed whatever the pitch.
            Vector3 fwd = Manager.mainPosition.forward;
            fwd.y = 0f;
            fwd.Normalize();

            Vector3 rgt = Manager.mainPosition.right;
            rgt.y = 0f;
            rgt.Normalize();

            float panStep = Mathf.Max(currentSpeed, normalSpeed) * Time.deltaTime;

            if (forward)
            {
                // Pan moves at no less than normalSpeed, scaled by the frame time.
                _current += fwd * panStep * (forward ? 1 : 0);

            }
            if (back)
            {
                _current += fwd * panStep * -1 * (back ? 1 : 0);
            }
            if (left)
            {
                _current += rgt * panStep * -1 * (left ? 1 : 0);
            }
            if (right)
            {
                _current += rgt * panStep * (right ? 1 : 0);
            }
        }

        return _current;
    }

    Quaternion DoRotation(Quaternion _current)
    {
        //get speed per-frame
        float rotationMultiplier = rotationSpeed * Time.fixedDeltaTime;

        //get mouse position as a normalized value
        Vector3 screenPosition = Input.mousePosition;
        // Dividing by screen size makes drag deltas fractions of the screen.
        screenPosition.x = screenPosition.x / Screen.width;
        screenPosition.y = screenPosition.y / Screen.height;

        Quaternion rotation = Manager.OldRotation;

        //init rotation
        if (Input.GetMouseButtonDown(1))
        {
            // Starting the drag from the press position keeps the first held frame from jumping.
            lastScreenPos = screenPosition;
        }

        //mouse pressed
        if (Input.GetMouseButton(1))
        {
            Vector3 dif = screenPosition - lastScreenPos;

            // Yaw is applied on the left, about world up, and pitch on the right, about the
            // camera's own right axis, so the view doesn't roll. A drag of 0.5 screen widths at
            // rotationSpeed 10 and fixedDeltaTime 0.02 turns 0.1 degrees.
            rotation = Quaternion.AngleAxis(dif.x * rotationMultiplier, Vector3.up) * rotation;
            rotation = rotation * Quaternion.AngleAxis(-dif.y * rotationMultiplier, Vector3.right);

            lastScreenPos = screenPosition;
        }

        return rotation;
    }

    public static DebugCam Instance { get { return instance; } }

    void OnDisable()
    {
		// Resyncs the look-at camera's snapped angle and zoom to where the debug camera left the
		// rig, so it carries on from that pose.
		LookAtPointCam lapc = GetComponent<LookAtPointCam>();
		if (lapc != null)
		{
			lapc.ResetSnappedAngle();
			lapc.CurrentZoom = lapc.YToZoom(lapc.Manager.transform.position.y);
		}
    }
}

public class DebugCamEnabler : MonoBehaviour
{
    public DebugCam debugCam;
}
