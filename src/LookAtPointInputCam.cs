/*
 * Turns player input into look-at point movement, rotation steps and zoom steps on a
 * LookAtPointCam. Panning comes from the pan binding and, in fullscreen with focus, from the mouse
 * touching a screen edge at half speed. Each path checks IsInputAllowed first. That check blocks
 * input during cutscenes that allow none, while any ignoreInput camera is enabled, outside the
 * alien turn, during initialisation, tutorials or the pause menu, and when no game is in progress.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

//[DisallowMultipleComponent]
public class LookAtPointInputCam : CameraControlBase, ILookAtPointController
{
	public LookAtPointCam lookAtPointCam;

	public List<CameraControlBase> ignoreInput;

	public bool allowEdgePanning = true;
	public float zoomIncrement = 2f;
	private bool applicationFocus;

	const float panTolerance = 0.25f;

	protected override void Awake()
	{
		base.Awake();
		applicationFocus = true;
	}

	public bool IsOverriding()
	{
		return true;
	}

	public override void OnUpdate(CameraData _data)
	{
		base.OnUpdate(_data);
		if (IsInputAllowed)
		{
			DoRotation();
			DoZoom();
		}
	}

	public Vector3 DoMovement(Vector3 _old, Vector3 _current)
	{
		if (!IsInputAllowed)
		{
			return _current;
		}

		// Uses unscaled time whenever time scale isn't 1, so panning still moves when the game is
		// slowed or paused: movementSpeed 10 at 0.016 s is 0.16 units per frame, or 0.08 when edge
		// panning.
		float speedMultiplier = !Mathf.Approximately(Time.timeScale, 1f) ? Time.unscaledDeltaTime : Time.smoothDeltaTime;
		float movementSpeed = lookAtPointCam.movementSpeed * speedMultiplier;

		float inputSpeedFactor = 1f;
		float edgePanSpeedFactor = 0.5f;

		bool forward = PlayerBindings.Instance.PlayerActions.pan.Y > panTolerance;
		bool left = PlayerBindings.Instance.PlayerActions.pan.X < -panTolerance;
		bool back = PlayerBindings.Instance.PlayerActions.pan.Y < -panTolerance;
		bool right = PlayerBindings.Instance.PlayerActions.pan.X > panTolerance;

		bool leftscreen = false, rightscreen = false, upscreen = false, belowscreen = false;
		if (allowEdgePanning && Screen.fullScreen && applicationFocus)
		{
			Vector3 mousePos = Input.mousePosition;

			// Clamping into the screen means a mouse outside the window still counts as touching
			// the nearest edge.
			mousePos.x = Mathf.Clamp(mousePos.x, 0, Screen.width);
			mousePos.y = Mathf.Clamp(mousePos.y, 0, Screen.height);
			
			if (mousePos.y < 2f && mousePos.y >= 0) //below screen
				belowscreen = true;
			if (mousePos.y > Screen.height - 2f && mousePos.y <= Screen.height)//above screen
				upscreen = true;
			if (mousePos.x < 1f && mousePos.x >= 0)//left screen
				leftscreen = true;
			if (mousePos.x > Screen.width - 2f && mousePos.x <= Screen.width)//right screen
				rightscreen = true;
		}

		Vector3 fwd = Manager.mainPosition.forward;
		fwd.y = 0f;
		fwd.Normalize();

		Vector3 rgt = Manager.mainPosition.right;
		rgt.y = 0f;
		rgt.Normalize();

		// When a key and an edge push the same way, one step is taken at the key's factor, not
		// two.
		if (forward || upscreen)
		{
			_current += fwd * movementSpeed * (forward ? inputSpeedFactor : edgePanSpeedFactor);
		}
		if (back || belowscreen)
		{
			_current += fwd * movementSpeed * -1 * (back ? inputSpeedFactor : edgePanSpeedFactor);
		}
		if (left || leftscreen)
		{
			_current += rgt * movementSpeed * -1 * (left ? inputSpeedFactor : edgePanSpeedFactor);
		}
		if (right || rightscreen)
		{
			_current += rgt * movementSpeed * (right ? inputSpeedFactor : edgePanSpeedFactor);
		}

		return _current;
	}

	void DoRotation()
	{
		if (!IsInputAllowed)
		{
			return;
		}

		if (PlayerBindings.Instance.PlayerActions.rotateCCW.WasPressed)
		{
			lookAtPointCam.TargetAngle -= lookAtPointCam.rotationInterval;
		}

		if (PlayerBindings.Instance.PlayerActions.rotateCW.WasPressed)
		{
			lookAtPointCam.TargetAngle += lookAtPointCam.rotationInterval;
		}
	}

	void DoZoom()
	{
		if (!IsInputAllowed)
		{
			return;
		}

		// Positive zoom moves toward the zoomBounds.x end, so it is allowed only while the target
		// offset is above zoomBounds.x; negative zoom only while below zoomBounds.y. The second
		// check reads TargetZoom after the first may have changed it.
		Vector3 totalOffset = lookAtPointCam.TotalOffset(lookAtPointCam.TargetZoom);
		if (totalOffset.y > lookAtPointCam.zoomBounds.x && PlayerBindings.Instance.PlayerActions.zoomPositive.WasPressed)
		{
			lookAtPointCam.TargetZoom += zoomIncrement;
		}

		if (lookAtPointCam.TotalOffset(lookAtPointCam.TargetZoom).y < lookAtPointCam.zoomBounds.y && PlayerBindings.Instance.PlayerActions.zoomNegative.WasPressed)
		{
			lookAtPointCam.TargetZoom -= zoomIncrement;
		}
	}

	bool IsInputAllowed
	{
		get
		{
			if (Cutscene.current != null && !Cutscene.current.IsInputAllowed)
			{
				return false;
			}

			for (int i = 0; i < ignoreInput.Count; i++)
			{
				if (ignoreInput[i].enabled)
				{
					return false;
				}
			}

			if (TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien)
			{
				return false;
			}

			if (InitialisationManager.Initialising)
			{
				return false;
			}

			if (Tutorial.Instance != null && Tutorial.Instance.IsTutorialDisplaying)
			{
				return false;
			}

			if (PauseMenu.Instance != null && PauseMenu.Instance.IsPauseMenuActive)
			{
				return false;
			}

			if (GameStateManager.Instance != null && GameStateManager.Instance.CurrentGameState != GameState.InProgress)
			{
				return false;
			}

			// Checked last, so a count is used up only on a read that would otherwise allow input.
			// The getter is read several times per frame (OnUpdate, DoRotation, DoZoom and
			// DoMovement), and each such read takes one count.
			if (CheckpointAction.inputAfterSave > 0)
			{
				CheckpointAction.inputAfterSave--;
				return false;
			}

			return true;
		}
	}

	public float ExtraZoom()
	{
		return 0f;
	}

	void OnApplicationFocus(bool _focus)
	{
		// Edge panning stops while the application is out of focus.
		applicationFocus = _focus;
	}
}
