/*
 * Moves the camera focus to a target transform as one queued step at a time, with an optional
 * linger, zoom and music change. Begin starts FocusOnFocusPoint, which waits until FocusPointCam
 * has no other current point and the turn restriction allows. It then sets itself as current and
 * raises onBegin. The camera reads the target, PanMethod, PanTime, CamSpeed and ExtraZoom from
 * here. OnFinish marks arrival and lets the coroutine go on to the linger wait, and OnLingerFinish
 * raises its event when that wait ends. IsFinished and IsFinishedLinger report progress.
 */
using System.Collections;
using UnityEngine;
using Solnelix.Saving;
using UnityEngine.Events;

[System.Serializable]
public class FocusPoint : GameAction {

    [Tooltip("The point that the camera will look at.")]
    [SerializeField]
    private Transform focusTargetTransform;
    [Tooltip("A set speed that the camera will pan at (probably metres/s).")]
    [SerializeField]
    [ContextMenuItem("Do", "OnTrigger")]
    private float camSpeed = 10.0f;
    [Tooltip("Which method should the camera use to determine how fast it pans?")]
    [SerializeField]
    private PanMethod panMethod = PanMethod.SetTime;
    [Tooltip("Time (in seconds) that the camera pan will take.")]
    [SerializeField]
    private float panTime = 1;
    [Tooltip("How long the camera will rest at this point for after arrival.")]
    [SerializeField]
    private float lingerTime;
    [Tooltip("Should all units cancel their movement when this Focus Point begins?")]
    [SerializeField]
    private bool cancelMovement;
    [Tooltip("Should this Focus Point only be used once?")]
    [SerializeField]
    private bool singleFocus;
    [Tooltip("Should the camera zoom whilst it lingers?")]
    [SerializeField]
    private bool ZoomOnLinger;
    [Tooltip("How long the zoom should remain before resetting.")]
    [SerializeField]
    private float zoomLingerTime = 1;
    [Tooltip("How far the camera should zoom, with 1 being maximum zoom level and 0 being minimum.")]
    [SerializeField]
    [Range(0, 1)]
    private float additionalZoom;
    [Tooltip("Should the music change during this focus point.")]
    [SerializeField]
    private bool changeMusic;
    [Tooltip("How long the zoom should remain before resetting.")]
    [SerializeField]
    private AudioLibrary musicLibrary;
    [Tooltip("How long the zoom should remain before resetting.")]
    [SerializeField]
    private MusicTriggerTime musicTriggerTime;

    private enum MusicTriggerTime {
        OnBegin,
        OnReached,
        OnFinishedLinger
    }

    [Tooltip("Events that should happen when the focus point is activated")]
    public UnityEvent onBegin = new UnityEvent();
    [Tooltip("Events that should happen when the camera reaches the focus transform. Does not wait for linger to finish.")]
    public UnityEvent onFinish = new UnityEvent();
    public UnityEvent onLingerFinish = new UnityEvent();

    public TurnManager.TurnType turnRestriction = TurnManager.TurnType.Any;

    /// <summary>
    /// True until a focus actually begins. It is saved, so a singleFocus point that has already
    /// been used stays used after a load.
    /// </summary>
    [GameSave]
    protected bool once = true;

    /// <summary>
    /// Set by OnFinish; the coroutine waits on it before it starts lingering.
    /// </summary>
    private bool finished = false;
    private bool startedLinger = false;
    private bool isFinishedLinger = true;
    /// <summary>
    /// True only during the zoom part of the linger, and read by ExtraZoom.
    /// </summary>
    private bool isZooming = false;

    protected override void OnAction() {
        Begin();
    }

    /// <summary>
    /// Does nothing when the target is missing, when singleFocus is set and the point has already
    /// run, or when the GameObject is inactive, because a coroutine cannot start on an inactive
    /// object.
    /// </summary>
    public void Begin() {
        isFinishedLinger = false;
        isZooming = false;
        if (focusTargetTransform == null) {
            Debug.LogError("Null transform passed to Focus Point on " + gameObject.name, gameObject);
            return;
        }
        if (once || !singleFocus) {
            if (gameObject.activeSelf) {
                StartCoroutine(FocusOnFocusPoint());
                CheckForMusicChange(MusicTriggerTime.OnBegin);
            }
        }
    }

    IEnumerator FocusOnFocusPoint() {
        //waits until no other focus point is active and the turn restriction is met
        while (FocusPointCam.Instance.Current != null && FocusPointCam.Instance.Current != this || turnRestriction != TurnManager.TurnType.Any && turnRestriction != TurnManager.Instance.CurrentTurn) {
            yield return null;
        }
        // From here FocusPointCam.Current is this point, which keeps the wait loop of every other
        // point spinning.
        FocusPointCam.Instance.SetCurrent(this);

        // once is cleared here, after the wait, not in Begin.
        once = false;
        finished = false;
        startedLinger = false;
        isFinishedLinger = false;
        onBegin.Invoke();

        while (!finished) {
            yield return null;
        }
        startedLinger = true;
        // With lingerTime 3 and zoomLingerTime 1, ExtraZoom returns additionalZoom for 1 s and
        // then 0 for the remaining 2 s. With lingerTime 0, the coroutine goes straight to
        // OnLingerFinish.
        if (lingerTime > 0) {
            if (ZoomOnLinger && zoomLingerTime > 0) {
                isZooming = true;
                yield return new WaitForSeconds(zoomLingerTime);
                isZooming = false;
                yield return new WaitForSeconds(lingerTime - zoomLingerTime);
            }
            else {
                yield return new WaitForSeconds(lingerTime);
            }
        }
        isFinishedLinger = true;
        OnLingerFinish();
    }

    /// <summary>
    /// Lets the wait in FocusOnFocusPoint end; the OnReached music change runs only while onFinish
    /// is not null.
    /// </summary>
    public void OnFinish() {
        finished = true;
        if (onFinish != null) {
            onFinish.Invoke();
            CheckForMusicChange(MusicTriggerTime.OnReached);
        }
    }

    public void OnLingerFinish() {
        if (onLingerFinish != null) {
            onLingerFinish.Invoke();
            CheckForMusicChange(MusicTriggerTime.OnFinishedLinger);
        }
    }

    /// <summary>
    /// With lingerTime 0 this reports true even before the point has begun.
    /// </summary>
    public bool IsFinishedLinger {
        get {
            return (startedLinger && isFinishedLinger) || lingerTime == 0;
        }
    }

    public bool IsFinished {
        get {
            return finished;
        }
    }

    public Transform FocusTargetTransform {
        get {
            return focusTargetTransform;
        }
        set {
            focusTargetTransform = value;
        }
    }

    /// <summary>
    /// Changes the music only when changeMusic is set, the chosen trigger time matches the stage of
    /// the caller and a library is assigned.
    /// </summary>
    void CheckForMusicChange(MusicTriggerTime _triggerTime) {
        if (changeMusic && musicTriggerTime == _triggerTime && musicLibrary != null) {
            BackgroundMusicManager.Instance.ChangeBGM(musicLibrary, 5, 0);
        }
    }

    public PanMethod PanMethod {
        get {
            return panMethod;
        }
    }

    public float PanTime {
        get {
            return panTime;
        }
        set {
            panTime = value;
        }
    }

    public float CamSpeed {
        get {
            return camSpeed;
        }
    }

    /// <summary>
    /// Zero outside the zoom window of the linger.
    /// </summary>
    public float ExtraZoom {
        get {
            if (isZooming) {
                return additionalZoom;
            }
            else {
                return 0;
            }
        }
    }
}
