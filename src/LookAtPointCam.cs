/*
 * Main orbit camera. It derives a ground look-at point from the rig's position, lets the
 * ILookAtPointController components on the same object move it, then places the camera at that
 * point plus a zoom-dependent offset rotated by the camera's yaw. Rotation eases toward a target
 * angle, and zoom eases toward a target that controllers can push further through ExtraZoom. Zoom
 * is a distance along the offset line, 0 at the zoomBounds.y end.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using Solnelix;

//[DisallowMultipleComponent]
public class LookAtPointCam : CameraControlBase
{
	public Transform tempLookAtPosition;
	
	public float movementSpeed = 10f;
	public float rotationSpeed = 10f;

	public Vector3 offset = Vector3.zero;
    public float rotationInterval = 90f;

	public Vector2 rotationOffset = Vector2.zero;

	float targetAngle;

	public Vector2 zoomBounds = Vector2.zero;
	public float zoomSpeed = 1f;

	float targetZoom;
	float currentZoom;

	[FloatRange(0, 1, true)]
	public float audioLerp = 0.5f;
	/// <summary>
	/// Filled in Awake with every controller on this object, in component order.
	/// </summary>
	List<ILookAtPointController> lookAtPointControllers = new List<ILookAtPointController>();

	private static LookAtPointCam instance;

	protected override void Awake()
    {
        base.Awake();

        instance = this;

		GetComponents(lookAtPointControllers);

		// Detached so it keeps its world position when the rig moves.
		tempLookAtPosition.SetParent(null);
	}

	protected override void Start()
	{
		base.Start();
		Reset();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	void Reset()
	{
		//store the current position before reseting
		Vector3 position = Manager.Cam.transform.position;
		Quaternion rotation = Manager.Cam.transform.rotation;
	
		//set the local position and rotation of this camera
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;

		Manager.mainPosition.position = position; //now set the position to the previous
		Manager.mainPosition.rotation = rotation;//and the rotation.

		ResetSnappedAngle();
		Manager.mainPosition.rotation = TargetRotation;//need to ensure the rotation of the camera is where its supposed to be
		targetZoom = currentZoom = YToZoom(Manager.mainPosition.position.y);
	}

	public override void OnUpdate(CameraData _data)
	{
		Vector3 lapTemp = Vector3.zero;
		lapTemp = CalculateLookAtPoint(_data.rotation.eulerAngles.y);
		lapTemp = DoMovement(lapTemp);
		_data.rotation = DoRotation(_data.rotation);

		DoZoom();

		// Pulls the look-at height toward the ground by a fraction of itself each frame:
		// movementSpeed 10 at 0.016 s removes 16% of it.
		lapTemp.y = Mathf.MoveTowards(lapTemp.y, 0, Mathf.Abs(lapTemp.y) * Time.unscaledDeltaTime * movementSpeed);
		Vector3 cameraOffset = lapTemp + Quaternion.AngleAxis( _data.rotation.eulerAngles.y, Vector3.up) * TotalOffset(currentZoom);
		_data.position = cameraOffset;
		_data.audioPosition = Vector3.Lerp(_data.position, lapTemp, audioLerp);
	}

	void DoZoom()
	{
		float totalZoomDistance = TotalZoomDistance;
		targetZoom = Mathf.Clamp(targetZoom, 0f, totalZoomDistance);
		// Step scales with the remaining gap to the destination, which includes ExtraZoom, so zoom
		// eases out.
		float zoomMultiplier = Time.unscaledDeltaTime * zoomSpeed * Mathf.Abs(currentZoom - (TargetZoom + ExtraZoom));
		if (zoomMultiplier > 0)
		{
			currentZoom = Mathf.MoveTowards(currentZoom, TargetZoom + ExtraZoom, zoomMultiplier);
		}
		// Clamping after the step keeps ExtraZoom from pushing past either end of the range.
		currentZoom = Mathf.Clamp(currentZoom, 0f, totalZoomDistance);
	}

	Quaternion DoRotation(Quaternion _rotation)
	{
		// While initialising, the rotation snaps; otherwise it turns at most rotationSpeed degrees
		// per second.
		return InitialisationManager.Initialising ? TargetRotation : Quaternion.RotateTowards(_rotation, TargetRotation, Time.smoothDeltaTime * rotationSpeed);
	}

	Vector3 DoMovement(Vector3 _lookAtPoint)
	{
		Vector3 oldLookAt = LookAtPoint;

		for (int i = 0; i < lookAtPointControllers.Count; i++)
		{
			// Each enabled controller gets the unmodified previous look-at point as _old and the
			// output of earlier controllers as _current, so the last one in component order wins
			// when they overwrite.
			if(((MonoBehaviour)lookAtPointControllers[i]).enabled)
				_lookAtPoint = lookAtPointControllers[i].DoMovement(oldLookAt,_lookAtPoint);

		}

		return _lookAtPoint;
	}

	Vector3 CalculateLookAtPoint(float _rotationY)
	{
		return Manager.OldPosition - Quaternion.AngleAxis(_rotationY, Vector3.up) * TotalOffset(currentZoom);
	}

	public Vector3 TotalOffset(float _zoom)
	{
		// min and max lie on the offset direction, scaled so their heights equal zoomBounds.x and
		// zoomBounds.y. Direction (0,1,-1) with bounds (5,20) gives min (0,5,-5) and max
		// (0,20,-20), 21.2 apart; zoom 10.6 lands at (0,12.5,-12.5).
		Vector3 normalizedOffset = offset.normalized;
		Vector3 min = (offset.normalized * zoomBounds.x) / normalizedOffset.y;
		Vector3 max = (offset.normalized * zoomBounds.y) / normalizedOffset.y;
		return Vector3.Lerp(max, min, _zoom / Vector3.Distance(max, min));
	}

	public Quaternion TargetRotation
	{
		get
		{
			return Quaternion.AngleAxis(targetAngle + rotationOffset.y, Vector3.up) * Quaternion.AngleAxis(-rotationOffset.x, Vector3.left);
		}
	}

	[GameSave]
	public float TargetAngle
	{
		get
		{
			return targetAngle;
		}
		set
		{
			targetAngle = value;
		}
	}

	[GameSave]
	public Vector3 LookAtPoint
	{
		get
		{
			return CalculateLookAtPoint(Manager.mainPosition.rotation.eulerAngles.y);
		}
		set
		{
			// Inverse of the getter: moves the rig so the look-at point at the current yaw and
			// zoom equals value.
			Manager.mainPosition.position = value + Quaternion.AngleAxis(Manager.mainPosition.rotation.eulerAngles.y, Vector3.up) * TotalOffset(currentZoom);
		}
	}

	private float TotalZoomDistance
	{
		get
		{
			// Vector3.Lerp clamps, so zooms of -1000 and 1000 give the two ends of the offset line
			// as long as it is no longer than 1000.
			return Vector3.Distance(TotalOffset(1000), TotalOffset(-1000));
		}
	}

	[GameSave]
	public float TargetZoom
	{
		get
		{
			return targetZoom;
		}
		set
		{
			targetZoom = Mathf.Clamp(value, 0f, TotalZoomDistance);
		}
	}

	public float CurrentZoom
	{
		get
		{
			return currentZoom;
		}
		set
		{
			targetZoom = Mathf.Clamp(value, 0f, TotalZoomDistance);
			currentZoom = targetZoom;
		}
	}

	public float ExtraZoom
	{
		get
		{
			float f = 0f;
			for (int i = 0; i < lookAtPointControllers.Count; i++)
			{
				f += lookAtPointControllers[i].ExtraZoom();
			}

			// Controllers return fractions of the range, summed over all of them, enabled or not:
			// 0.2 on a 21.2 range adds 4.24.
			return f * TotalZoomDistance;
		}
	}

	public void SetRotationY(float _rotationY)
	{
		targetAngle = _rotationY;
	}

	public void SetTempLookAtPosition()
	{
		tempLookAtPosition.position = LookAtPoint;
	}

	public float YToZoom(float _y)
	{
		// Maps height to zoom linearly. With bounds (5,20), y 20 gives 0, y 5 gives the full range
		// and y 12.5 gives half; Mathf.Lerp clamps heights outside the bounds.
		return Mathf.Lerp(TotalZoomDistance, 0, ((_y - zoomBounds.x) / (zoomBounds.y - zoomBounds.x)));
	}

	public float ZoomToY(float _zoom)
	{
		float totalZoomDistance = TotalZoomDistance;
		float val = _zoom / totalZoomDistance;
		return Vector3.Lerp(TotalOffset(0), TotalOffset(1000), val).y;
	}

	public void ResetSnappedAngle()
	{
		TargetAngle = MathUtil.Round(Manager.mainPosition.rotation.eulerAngles.y - rotationOffset.y, rotationInterval);
	}

    public static LookAtPointCam Instance { get { return instance; } }
}
