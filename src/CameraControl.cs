/*
 * Runs a strategy-style camera rig each LateUpdate. The rig pans over the ground plane using bound
 * keys or the mouse at a screen edge, and turns about its Y axis in 90-degree steps. The child
 * camera zooms along a line from its starting local position toward a point maxZoom units ahead of
 * it. CameraInput picks one of three modes: an override transform whose pose the camera copies, a
 * focus point during which only zoom runs, or free control gated by IsInputAllowed. Pan and rotate
 * coroutines set shared flags that block further input until they end, and the cycle key selects
 * the next alien and pans to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using Solnelix;
using System;

public class CameraControl : MonoBehaviour
{
    public Camera cam;
    /// <summary>
    /// Pan speed in units per second, multiplied by the per-frame delta in CameraMovement.
    /// </summary>
    public int movementSpeed = 1;
    /// <summary>
    /// Fraction of a 90-degree turn added each frame, times delta: with speed 1 and a delta of
    /// 0.02, a turn takes about 50 frames.
    /// </summary>
    public int rotationSpeed = 1;
    /// <summary>
    /// Distance ahead of the camera where the fully zoomed-in end point is placed.
    /// </summary>
    public float maxZoom = 4f;
    public float zoomSpeed = 10f;
    public bool allowEdgePanning = true;
    /// <summary>
    /// Current blend between startingPosition (0) and zoomGO's local position (1), eased toward
    /// targetZoom.
    /// </summary>
    public float zoom = 0f;
    public bool showDebug = false;

    /// <summary>
    /// Its ratio is set to 0.5 under free or focus control and to 1 while an override transform
    /// drives the camera.
    /// </summary>
    public TransformLerp audioListenerLerp;

    [SerializeField]
    private float unitCycleTime = 1f;
    [SerializeField]
    private float tabCycleTime = 1f;

    /// <summary>
    /// Entries are drawn as debug buttons in OnGUI and removed by EndTracking.
    /// </summary>
    private List<TrackTarget> trackTargets = new List<TrackTarget>();

    private Vector3 startingPosition;
    private Quaternion startingRotation;
    /// <summary>
    /// Marker holding the fully zoomed-in camera position in the rig's local space.
    /// </summary>
    private GameObject zoomGO;
    
    /// <summary>
    /// Zoom goal kept in 0..1 by the clamp in HandleZoom.
    /// </summary>
    private float targetZoom = 0f;
    
    /// <summary>
    /// Rotation input runs only while this is non-null.
    /// </summary>
    private GameObject rotationPoint;
    private bool rotating = false;
    
    [HideInInspector]
    public Vector3 startPosition;
    
    private static CameraControl instance;

    private bool applicationFocus = true;

    private Transform overrideTransform;
    private FocusPoint focusPoint;
    private float originalFOV = 90f;
    /// <summary>
    /// Yaw the latest Rotate call aims for, reported through TargetCameraRotation.
    /// </summary>
    private float targetYRotation = 0f;
    /// <summary>
    /// True while a PanCameraToPointTime coroutine runs; IsInputAllowed returns false meanwhile.
    /// </summary>
    private bool isCameraPanning = false;
    public Transform tempCamTransform;

    private void Awake()
    {
        // The static accessor points at whichever instance ran Awake last.
        instance = this;
        zoomGO = new GameObject("zoom");
        // The camera's starting local pose is the zoom-0 position and the rotation re-applied
        // every input frame.
        startingPosition = cam.transform.localPosition;
        startingRotation = cam.transform.localRotation;
        targetYRotation = this.transform.rotation.eulerAngles.y;

        originalFOV = cam.fieldOfView;

        // Forced because maxZoom already equals itself, so without it zoomGO would never be
        // placed.
        UpdateMaxZoom(maxZoom, true);

        rotationPoint = this.transform.FindChild("RotationPoint").gameObject;

        startPosition = transform.position;

        // Debug buttons start hidden whatever the inspector says.
        showDebug = false;


    }

    private void LateUpdate()
    {
        CameraInput();
    }

    public void UpdateTempCamTransform()
    {
        tempCamTransform.position = this.gameObject.transform.position;
        tempCamTransform.rotation = this.gameObject.transform.rotation;
    }

    private void CameraInput()
    {
        // Stays 0 on every path here, so the zoom goal is targetZoom alone.
        float extraZoom = 0f;

        if (overrideTransform == null)
        {
            if (focusPoint == null)
            {
                audioListenerLerp.ratio = 0.5f;

                // Uses the fixed timestep rather than frame time, so each frame moves and rotates
                // by the same amount.
                float delta = Time.fixedDeltaTime;

                bool isTimelinePaused = false;

                if (IsInputAllowed)
                {
                    CycleUnitInput();

                    // Pulls the rig's height toward 0 at up to 200 units per second.
                    Vector3 newPos = transform.position;
                    newPos.y = 0f;
                    transform.position = Vector3.MoveTowards(transform.position, newPos, Time.deltaTime * 200f);

                    if (!isTimelinePaused)
                    {
                        CameraMovement(delta);
                    }
                    CameraRotationInput(delta);
                }

                HandleZoom(delta, extraZoom);
            }
            else
            {
                HandleZoom(Time.fixedDeltaTime, extraZoom);

                audioListenerLerp.ratio = 0.5f;
            }
        }
        else
        {
            // The override pose is copied onto the camera itself; zoom, pan and rotation input are
            // all skipped.
            cam.transform.position = overrideTransform.position;
            cam.transform.rotation = overrideTransform.rotation;

            audioListenerLerp.ratio = 1f;
        }

    }


    void OnGUI()
    {
        if (!showDebug) return;

        // One 150-by-80 button per target, laid side by side along the top; clicking does nothing.
        for (int i = 0; i < trackTargets.Count; i++)
        {
            if (GUI.Button(new Rect(i * 150, 0, 150, 80), trackTargets[i].entity.name + "\n" + trackTargets[i].reason))
            {

            }
        }
    }

    public void EndTracking(TrackTarget _trackingInfo)
    {
        if (_trackingInfo != null)
        {
            // Null entries are purged at the same time; a null argument does nothing.
            trackTargets.RemoveAll(x => x == null || x == _trackingInfo);
        }
    }

    public void UpdateMaxZoom(float _maxZoom, bool _force)
    {
        // zoomGO is moved only when the value changes or the call is forced.
        if (_maxZoom != maxZoom || _force)
        {
            maxZoom = _maxZoom;

            // Parenting to the camera first makes localPosition a point in camera space. Moving it
            // back under the rig keeps that world point, so with maxZoom 4 it sits 4 units along
            // the camera's forward axis.
            zoomGO.transform.parent = cam.transform;
            zoomGO.transform.localPosition = Vector3.forward * maxZoom;
            zoomGO.transform.parent = this.transform;
        }
    }

    public void HandleZoom(float _delta, float _extraZoom)
    {
        if (IsInputAllowed)
        {
            // Each frame the binding reads above 0 moves the goal by 0.2, so five frames run it
            // from 0 to 1.
            if (PlayerBindings.Instance.PlayerActions.zoomNegative.LastValue > 0f)
            {
                targetZoom += 0.2f;
            }

            if (PlayerBindings.Instance.PlayerActions.zoomPositive.LastValue > 0f)
            {
                targetZoom -= 0.2f;
            }
        }

        targetZoom = Mathf.Clamp01(targetZoom);

        float newZoom = targetZoom + _extraZoom;

        if (zoom != newZoom)
        {
            // The step is proportional to the remaining gap, so zoom eases in: with a gap of 1,
            // delta 0.02 and zoomSpeed 10, it closes 20% of the gap per frame.
            zoom = Mathf.MoveTowards(zoom, newZoom, Mathf.Abs(newZoom - zoom) * _delta * zoomSpeed);
        }

        // Zoom 0 gives the starting local position and zoom 1 gives zoomGO's local position.
        cam.transform.localPosition = Vector3.Lerp(startingPosition, zoomGO.transform.localPosition, zoom);
    }

    /// <summary>
    /// Runs for about one second of frame time whatever _panSpeed is. Each frame it covers
    /// deltaTime times _panSpeed of the remaining distance and does not snap at the end.
    /// </summary>
    public IEnumerator PanCameraToPoint(Vector3 _targetPos, float _panSpeed)
    {
        float t = 0f;

        isCameraPanning = true;
        
        while (t < 1f)
        {
            transform.position = Vector3.Lerp(transform.position, _targetPos, Time.deltaTime * _panSpeed);
            t += Time.deltaTime;

            yield return null;
        }

        isCameraPanning = false;
    }

    public IEnumerator PanCameraToPointTime(Vector3 _point, float _time)
    {
        float t = 0f;
        isCameraPanning = true;
        // Speed is the fraction of the path per second, so t reaches 1 after about _time seconds.
        // A _time under 0.0001 uses a huge speed and arrives in one frame.
        float speed = (_time >= 0.0001f) ? 1f / _time : 100000f;

        // Shadows the field of the same name and fixes the lerp's start point.
        var startPosition = transform.position;

        // The final assignment snaps to the point once the loop ends.
        while (t < 1f && speed > 0f)
        {
            // With _time 0.5 and 20 ms frames, speed is 2 and t gains 0.04 per frame, reaching 1
            // after 25 frames.
            t += Time.deltaTime * speed;
            transform.position = Vector3.Lerp(startPosition, _point, t);

            yield return null;
        }
        transform.position = _point;
        isCameraPanning = false;
    }

    private void CameraMovement(float _delta)
    {
        float delta = _delta;

        bool keyUp, keyLeft, keyDown, keyRight;

        keyUp = PlayerBindings.Instance.PlayerActions.panUp.IsPressed;
        keyLeft = PlayerBindings.Instance.PlayerActions.panLeft.IsPressed;
        keyDown = PlayerBindings.Instance.PlayerActions.panDown.IsPressed;
        keyRight = PlayerBindings.Instance.PlayerActions.panRight.IsPressed;


        // Edge panning applies only in fullscreen while the application has focus.
        if (allowEdgePanning && 
            Screen.fullScreen && 
            applicationFocus)
        {
            Vector3 clampedMousePos = Input.mousePosition;

            // Clamping makes a cursor beyond the screen count as lying on the nearest edge.
            clampedMousePos.x = Mathf.Clamp(clampedMousePos.x, 0f, Screen.width);
            clampedMousePos.y = Mathf.Clamp(clampedMousePos.y, 0f, Screen.height);

            // Screen y starts at the bottom, so the bottom row pans back. Each edge hit halves
            // delta, so a corner pans diagonally at a quarter speed.
            if (clampedMousePos.y < 1f && clampedMousePos.y >= 0f)
            {
                delta *= 0.5f;
                keyDown = true;
            }
            if (clampedMousePos.y > Screen.height - 2f && clampedMousePos.y <= Screen.height)
            {
                delta *= 0.5f;
                keyUp = true;
            }
            if (clampedMousePos.x < 1f && clampedMousePos.x >= 0f)
            {
                delta *= 0.5f;
                keyLeft = true;
            }
            if (clampedMousePos.x > Screen.width - 2f && clampedMousePos.x <= Screen.width)
            {
                delta *= 0.5f;
                keyRight = true;
            }
        }

        // Moves follow the rig's current forward and right axes, so panning respects its yaw;
        // opposite keys cancel.
        if (keyUp)
        {
            transform.position += transform.forward * (float)movementSpeed * delta;
        }
        if (keyDown)
        {
            transform.position += transform.forward * (float)movementSpeed * delta * -1f;
        }
        if (keyLeft)
        {
            transform.position += transform.right * (float)movementSpeed * delta * -1f;
        }
        if (keyRight)
        {
            transform.position += transform.right * (float)movementSpeed * delta;
        }
    }

    private void CameraRotationInput(float _delta)
    {
        if (rotationPoint != null && !rotating)
        {
            // Only one turn runs at a time because CameraRotation holds the rotating flag.
            if (PlayerBindings.Instance.PlayerActions.rotateCCW.WasPressed)
            {
                StartCoroutine(CameraRotation(-90f, _delta));
            }
            if (PlayerBindings.Instance.PlayerActions.rotateCW.WasPressed)
            {
                StartCoroutine(CameraRotation(90f, _delta));
            }
        }

        // Resetting the camera's local rotation each input frame keeps all turning on the rig
        // itself.
        cam.transform.localRotation = startingRotation;
    }

    private IEnumerator CameraRotation(float _angle, float _delta)
    {
        rotating = true;
        // Waiting on the inner coroutine keeps rotating true until the turn has snapped into
        // place.
        yield return StartCoroutine(Rotate(_angle, _delta));
        rotating = false;
    }

    private void OnApplicationFocus(bool _focus)
    {       
        applicationFocus = _focus;
    }

    private void CycleUnitInput()
    {
        // Cycling is ignored while any cutscene is active, even one that allows input.
        if (PlayerBindings.Instance.PlayerActions.cycleUnits.WasPressed &&
            Cutscene.current == null)
        {
            CycleUnit();
        }
    }

    private void CycleUnit()
    {
        // Cycling is allowed only in the InProgress state during the aliens' turn.
        if (GameStateManager.Instance.CurrentGameState != GameState.InProgress ||
                TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien)
        {
            return;
        }

        // Candidates keep the order of allEntities, which sets the cycle order.
        List<Entity> allAliveAliens = LifeformManager.Instance.allEntities.FindAll(
            x => x != null && x.IsAlive && x.Faction == Faction.Alien && x.UI && x.UI.CanBeSelected);

        Entity unit = null;

        if (allAliveAliens.Count > 0)
        {
            unit = allAliveAliens[0];
        }

        // Starts from the current selection when it is one of the candidates, or a hiding spot
        // with an occupier.
        if (Solnelix.FindInteractableObjects.Instance.Selectable != null)
        {
            
            Entity checkSelectable = allAliveAliens.Find(x => x != null && x.gameObject == Solnelix.FindInteractableObjects.Instance.Selectable);

            if (checkSelectable == null)
            {
                Game.HidingSpot hiding = Solnelix.FindInteractableObjects.Instance.Selectable.GetComponent<Game.HidingSpot>();

                if (hiding != null)
                {
                    checkSelectable = hiding.Occupier;
                }
            }

            if (checkSelectable != null)
            {
                unit = checkSelectable;
            }
        }

        // Advances one place and wraps: with three aliens and the last one selected, index 3 wraps
        // to 0. With nothing selected, the start is the first alien, so the second is chosen.
        if (allAliveAliens.Count > 1)
        {
            int nextIndex = allAliveAliens.IndexOf(x => x == unit);
            nextIndex++;

            if (nextIndex >= allAliveAliens.Count)
            {
                nextIndex = 0;
            }

            unit = allAliveAliens[nextIndex];
        }

        if (unit != null)
        {
            GameObject unitGO = unit.gameObject;

            // A hidden unit is selected and panned to through its hiding spot.
            if (unit.HidingSpot != null)
            {
                unitGO = unit.HidingSpot.gameObject;
            }

            Solnelix.FindInteractableObjects.Instance.Select(unitGO);
            // Stops the earlier pan so two coroutines don't fight over the rig position.
            if (isCameraPanning)
            {
                StopCoroutine(panningCo);
            }
            panningCo = PanCameraToPointTime(unitGO.transform.position, TabCycleTime);
            StartCoroutine(panningCo);
        }
    }

    /// <summary>
    /// Holds the latest pan started by CycleUnit so the next cycle can stop it.
    /// </summary>
    private IEnumerator panningCo;
    /// <summary>
    /// Eases yaw from its start toward start plus _angle by a fixed progress step per frame, then
    /// snaps exactly. Euler yaw is 0..360 here, so the target may be -90 or 450, which
    /// Quaternion.Euler accepts.
    /// </summary>
    private IEnumerator Rotate(float _angle, float _delta)
    {
        var start = this.transform.eulerAngles;

        float startAngle = start.y;

        targetYRotation = startAngle + _angle;

        float progress = 0f;

        while (true)
        {
            float newAngle = Mathf.Lerp(startAngle, targetYRotation, progress);

            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, newAngle, transform.eulerAngles.z);

            // _delta was captured when the turn began, so each step is the same size whatever the
            // frame time.
            progress += rotationSpeed * _delta;

            if (progress > 1f)
            {
                break;
            }

            yield return null;
        }

        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, startAngle + _angle, transform.eulerAngles.z);
    }

    public IEnumerator FOVZoom(float _newFOV, float _zoomTime = 1f)
    {
        float t = 0f;
        float startingFOV = cam.fieldOfView;
        // The step is a fixed fraction per frame: with a 0.02 timestep and _zoomTime 1, this takes
        // 50 frames. Mathf.Lerp clamps t, so any overshoot past 1 still ends on _newFOV.
        float FOVZoomSpeed = Time.fixedDeltaTime / _zoomTime;
        while (t < 1f)
        {
            t += FOVZoomSpeed;

            cam.fieldOfView = Mathf.Lerp(startingFOV, _newFOV, t);
            yield return null;
        }
    }

    public void DistanceZoom(float _wantedZoom)
    {
        // HandleZoom clamps this goal to 0..1 on its next run.
        TargetZoom = _wantedZoom;
    }

    public IEnumerator SetCameraRotation(float _yRot, float _rotTime = 1f)
    {
        float t = 0;
        Quaternion startRotation = transform.rotation;
        Quaternion endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, _yRot, transform.rotation.eulerAngles.z);

        // A non-positive _rotTime skips the slerp and jumps straight to the end rotation.
        if (_rotTime > 0f)
        {
            float rotSpeed = Time.fixedDeltaTime / _rotTime;
            while (t < 1f)
            {
                t += rotSpeed;

                transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
                yield return null;
            }
        }

        transform.rotation = endRotation;
    }

    public static CameraControl Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// While non-null, CameraInput copies this pose onto the camera every frame.
    /// </summary>
    public Transform OverrideTransform
    {
        get
        {
            return overrideTransform;
        }
        set
        {
            overrideTransform = value;
        }
    }

    /// <summary>
    /// While set, only zoom runs, and input stays blocked until the focus reports both finished and
    /// done lingering.
    /// </summary>
    public FocusPoint Focus
    {
        get
        {
            return focusPoint;
        }
        set
        {
            focusPoint = value;
        }
    }

    public float OriginalFOV
    {
        get
        {
            return originalFOV;
        }
    }

    public float FieldOfView
    {
        get
        {
            return cam.fieldOfView;
        }
        set
        {
            cam.fieldOfView = value;
        }
    }

    public float TargetZoom
    {
        get { return targetZoom; }
        set { targetZoom = value; }
    }

    public Vector3 TargetCameraRotation
    {
        get
        {
            return new Vector3(transform.rotation.eulerAngles.x, targetYRotation, transform.rotation.eulerAngles.z);
        }
    }

    public float UnitCycleTime
    {
        get
        {
            return unitCycleTime;
        }
    }

    public float TabCycleTime
    {
        get
        {
            return tabCycleTime;
        }
    }

    /// <summary>
    /// Input is blocked by a cutscene that forbids it, by a pause, by an unfinished focus, or by a
    /// running pan.
    /// </summary>
    public bool IsInputAllowed
    {
        get
        {
            if (Cutscene.current != null && !Cutscene.current.IsInputAllowed)
            {
                return false;
            }

            if (TimeManager.Instance.paused)
            {
                return false;
            }

            if (Focus != null)
            {
                if (!Focus.IsFinished)
                {
                    return false;
                }
                if (!Focus.IsFinishedLinger)
                {
                    return false;
                }
            }

            if (isCameraPanning)
            {
                return false;
            }

            return true;
        }
    }

}
