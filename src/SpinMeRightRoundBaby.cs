/*
 * Rotates the object every frame by rotationSpeed degrees per second on each axis whose saved flag
 * is set; the setters turn axes on or off at runtime.
 */
using Game;
using UnityEngine;

public class SpinMeRightRoundBaby : MonoBehaviour
{
    [GameSave] public bool rotateXAxis;
    [GameSave] public bool rotateYAxis;
    [GameSave] public bool rotateZAxis;

    private Transform trans;

    [Tooltip("Degrees per second")]
    public Vector3 rotationSpeed = Vector3.one;
    private Vector3 currentRotation = Vector3.zero;

    private void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        Rotate();
    }

    void Rotate()
    {
        // Convert.ToInt32 turns each flag into 1 or 0, which zeroes disabled axes. Example: speed
        // (10,20,30) with only Y on rotates by (0,20,0) per second.
        currentRotation.x = rotationSpeed.x * System.Convert.ToInt32(rotateXAxis);
        currentRotation.y = rotationSpeed.y * System.Convert.ToInt32(rotateYAxis);
        currentRotation.z = rotationSpeed.z * System.Convert.ToInt32(rotateZAxis);

        trans.Rotate(Time.deltaTime * currentRotation);
    }

    public void SetXRotate(bool _setting)
    {
        rotateXAxis = _setting;
    }

    public void SetYRotate(bool _setting)
    {
        rotateYAxis = _setting;
    }

    public void SetZRotate(bool _setting)
    {
        rotateZAxis = _setting;
    }
}
