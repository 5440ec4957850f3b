/*
 * Points the camera at a target when triggered and raises onArrive once the camera gets there. In
 * Track mode it begins tracking an entity, and LateUpdate checks each frame until the tracking
 * camera holds this target and has stopped panning. In FocusPoint mode a coroutine hands a focus
 * point to the focus camera and waits until the camera has none. Each trigger first ends any
 * current tracking and stops any running follow coroutine before starting again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;

[AdvancedInspector]
public class TrackEntityAction : GameAction
{
    private enum CameraFollowMethod
    {
        Track = 0,
        FocusPoint = 2
    }

    [SerializeField]
    [Inspect]
    private CameraFollowMethod cameraMethod;
    [SerializeField]
    [Inspect("UsingTrackMethod")]
    private Entity trackEntity;
    [SerializeField]
    [Inspect("UsingFocusPoint")]
    private FocusPoint focusToFollow;

    [SerializeField]
    [Inspect]
    UnityEvent onArrive = new UnityEvent();

    TrackTarget currentTrackTarget;

    /// <summary>
    /// Starts true so that LateUpdate does nothing before the first trigger; each trigger clears
    /// it.
    /// </summary>
    bool arrived = true;

    Coroutine followRoutine;

    protected override void OnAction()
    {
        base.OnAction();

        StopTracking();
        if (followRoutine != null)
        {
            StopCoroutine(followRoutine);
            followRoutine = null;
        }
        arrived = false;

        switch (cameraMethod)
        {
            case CameraFollowMethod.Track:
                StartTracking();
                break;
            case CameraFollowMethod.FocusPoint:
                followRoutine = StartCoroutine(FollowWithCamera());
                break;
            default:
                break;
        }
    }

    private void LateUpdate()
    {
        switch(cameraMethod)
        {
            case CameraFollowMethod.Track:
                UpdateTracking();
                break;
            default:
                break;
        }
    }

    private void UpdateTracking()
    {
        if (currentTrackTarget != null && !arrived)
        {
            // Arrival needs both that this target is the camera's current one and that panning has
            // stopped.
            if ((TrackingCam.Instance.CurrentTrackTarget == currentTrackTarget)
                && !TrackingCam.Instance.IsPanning(currentTrackTarget))
            {
                arrived = true;
                onArrive.Invoke();
            }
        }
    }

    private IEnumerator FollowWithCamera()
    {
        if (focusToFollow != null)
        {
            FocusPointCam.Instance.SetCurrent(focusToFollow);
            while (FocusPointCam.Instance.Current != null)
            {
                yield return null;
            }
            // If no focus point is set, the coroutine ends without marking arrival or raising
            // onArrive.
            arrived = true;
            onArrive.Invoke();
        }
    }

    private void StartTracking()
    {
        if (trackEntity)
        {
            currentTrackTarget = TrackingCam.Instance.BeginTracking(trackEntity, trackEntity.transform, "Track Entity Action");
        }
    }

    public void StopTracking()
    {
        if (currentTrackTarget != null)
        {
            TrackingCam.Instance.EndTracking(currentTrackTarget);
        }
    }

    /// <summary>
    /// Inspector helpers that show only the field used by the selected mode.
    /// </summary>
    private bool UsingFocusPoint()
    {
        return cameraMethod == CameraFollowMethod.FocusPoint;
    }

    private bool UsingTrackMethod()
    {
        return cameraMethod == CameraFollowMethod.Track;
    }
}
