/*
 * Keeps the look-at point following tracked transforms. Callers register targets with
 * BeginTracking, keep the returned handle and pass it to EndTracking; the component enables itself
 * while any target is registered. DoMovement follows the newest target that is visible or forced,
 * and IsPanning tells callers whether the camera is still travelling to a given target.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Game;

[Serializable]
public class TrackTarget
{
	public Entity entity;
	public Transform transform;
	public bool forceTracking;
	public float speed = 1f;
	public string reason = string.Empty;
}

//[DisallowMultipleComponent]
public class TrackingCam : CameraControlBase, ILookAtPointController
{
	public LookAtPointCam lookAtPointCam;

	private static TrackingCam instance;

	public List<TrackTarget> trackTargets = new List<TrackTarget>();

	[SerializeField]
	List<CameraControlBase> overridingCams;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	public override void OnUpdate(CameraData _data)
	{
		base.OnUpdate(_data);

		if (trackTargets == null || trackTargets.Count == 0)
		{
			enabled = false;
		}
	}

	#region ICameraController implementation

	public Vector3 DoMovement(Vector3 _old, Vector3 _current)
	{
		TrackTarget target = CurrentTrackTarget;
		if (target != null)
		{
			float speed = target.speed;
			if (Cutscene.current != null && Cutscene.current.Skipping)
			{
				speed *= Cutscene.current.SkipSpeed;
			}

			// Speed grows with distance plus 3, slowing as it nears without dropping below 3 ×
			// speed: 7 units away at speed 1 moves 10 units per second.
			float distanceSpeedMultiplier = Vector3.Distance(_old, target.transform.position) + 3f;
			Vector3 finalPoint = target.transform.position;
			finalPoint.y = 0f;
			_current = Vector3.MoveTowards(_old, finalPoint, distanceSpeedMultiplier * speed * Time.deltaTime);
		}
		return _current;
	}
	#endregion

	public TrackTarget BeginTracking(Entity _entity, Transform _trackTransform, string _reason, List<Faction> _permittedFactions = null)
	{
		if (_permittedFactions == null)
		{
			// Without a list, only Human and Mirage entities can be tracked; null, dead or other
			// entities return null and nothing is added.
			_permittedFactions = new List<Faction>() { Faction.Human, Faction.Mirage };
		}

		if (_entity != null && _entity.IsAlive && _permittedFactions.Contains(_entity.Faction))
		{
			enabled = true;
			TrackTarget ret = new TrackTarget();
			ret.entity = _entity;
			ret.transform = _trackTransform;
			ret.reason = _reason;
			trackTargets.Add(ret);
			return ret;
		}
		return null;
	}

	public void EndTracking(TrackTarget _trackingInfo)
	{
		if (_trackingInfo != null)
		{
			// Null entries are cleared along with the handle.
			trackTargets.RemoveAll(x => x == null || x == _trackingInfo);//remove old target
			if (trackTargets.Count == 0)//if there are no more targets
			{
				enabled = false;//disable this
			}
		}
	}

	public bool IsPanning(TrackTarget _trackingInfo)
	{
		if (_trackingInfo == null)
		{
			return false;
		}

		if (IsOveridden)
		{
			return false;
		}

		if (!trackTargets.Contains(_trackingInfo))
		{
			return false;
		}
		
		// A target that is neither forced nor visible is skipped by DoMovement, so it never counts
		// as panning.
		if (!_trackingInfo.forceTracking && !_trackingInfo.entity.IsRendererVisible)
		{
			return false;
		}

        Vector3 point = new Vector3(_trackingInfo.transform.position.x, 0f, _trackingInfo.transform.position.z);
        Vector3 lookAt = new Vector3(lookAtPointCam.LookAtPoint.x, 0f, lookAtPointCam.LookAtPoint.z);
        
        // Compared on the ground plane; within 0.05 the camera has arrived.
        if (Vector3.Distance(point, lookAt) < 0.05f)
		{
			return false;
		}
		return true;
	}

	public bool IsAnyPanning { get { return trackTargets.Exists(x => IsPanning(x)); } }

	private bool IsOveridden
	{
		get
		{
			return overridingCams.Exists(x => x.enabled);
		}
	}

	public bool IsOverriding()
	{
		// True for any registered target, including ones not currently followed.
		return trackTargets.Count > 0;
	}

	/// <summary>
	/// FindLast makes the newest qualifying target win.
	/// </summary>
	public TrackTarget CurrentTrackTarget { get { return trackTargets.FindLast(x => x.forceTracking || x.entity.IsRendererVisible); } }

	public static TrackingCam Instance { get { return instance; } }

	#region ILookAtPointController implementation

	public float ExtraZoom()
	{
		return 0f;
	}

	#endregion
}
