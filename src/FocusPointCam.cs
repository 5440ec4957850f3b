/*
 * Drives the look-at point toward one FocusPoint's target at a set speed, then reports arrival to
 * it and lets go once it has lingered. SetCurrent picks the focus and its speed and enables the
 * component. DoMovement moves, finishes and clears the focus, and OnUpdate disables the component
 * while no focus is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Solnelix;
//[DisallowMultipleComponent]
public class FocusPointCam : CameraControlBase, ILookAtPointController
{
	private static FocusPointCam instance;

	FocusPoint focus = null;

	private float panSpeed = -1f;

	[SerializeField]
	List<CameraControlBase> overridingCams;

	protected virtual void Awake()
	{
		base.Awake();
		instance = this;
	}

	public override void OnUpdate(CameraData _data)
	{
		base.OnUpdate(_data);
		if (focus == null)
		{
			enabled = false;
		}
	}

	public FocusPoint Current { get { return focus; } }

	/// <summary>
	/// _focusPoint must be non-null. With PanMethod.SetTime the speed is distance over PanTime: 12
	/// units in 3 s gives 4 units/s.
	/// </summary>
	public void SetCurrent(FocusPoint _focusPoint)
	{
		focus = _focusPoint;
		panSpeed = -1f;
		enabled = true;
		if (focus.PanMethod == PanMethod.SetTime)
		{
			if (LookAtPointCam.Instance == null)
			{
				panSpeed = 1f;// this is frame specific, exception for hackfix
			}
			else
			{
				panSpeed = focus.FocusTargetTransform.position.DistanceTo(LookAtPointCam.Instance.LookAtPoint) / focus.PanTime;
			}
		}
		else
		{
			panSpeed = focus.CamSpeed;
		}
	}

	public static FocusPointCam Instance { get { return instance; } }

	#region ICameraController implementation

	public Vector3 DoMovement(Vector3 _old, Vector3 _current)
	{
		if (focus != null)
		{
			// Speeds of 0.02 or less, including the unset -1, fall back to 1.
			if (PanSpeed <= 0.02f)
			{
				panSpeed = 1f;
			}

			float panMultiplier = (Time.deltaTime) * PanSpeed;
			Vector3 finalPoint = focus.FocusTargetTransform.position;
			finalPoint.y = 0f;
			_current = Vector3.MoveTowards(_old, finalPoint, panMultiplier);

			float distance = Vector3.Distance(_old, finalPoint);

			// Distance is measured from the previous point, so arrival registers the frame after
			// reaching it; an enabled overriding camera finishes the focus at once.
			if (distance <= 0.01f || IsOveridden)
			{

				if (!focus.IsFinished)
				{
					_current = finalPoint;
					focus.OnFinish();
				}
				else if (focus.IsFinishedLinger)
				{
					focus = null;
					enabled = false;
					panSpeed = -1f;
				}

			}

			return _current;
		}

		return _current;
	}

	private bool IsOveridden
	{
		get
		{
			return overridingCams.Exists(x => x.enabled);
		}
	}

	public bool IsOverriding()
	{
		return focus != null;
	}

	public float ExtraZoom()
	{
		if (focus != null)
		{
			return focus.ExtraZoom;
		}

		return 0f;
	}

	public float PanSpeed
	{
		get
		{
			if (Cutscene.current != null && Cutscene.current.Skipping)
			{
				// Skipping a cutscene multiplies the speed by its skip speed.
				return Cutscene.current.SkipSpeed * panSpeed;
			}
			return panSpeed;
		}
	}

	#endregion
}
