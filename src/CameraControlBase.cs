using UnityEngine;


/// <summary>
/// Per-frame camera state passed by reference through every enabled controller, so each one sees
/// and can overwrite what earlier ones wrote.
/// </summary>
public class CameraData {
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 audioPosition;
}


/// <summary>
/// Base for camera behaviours driven by CameraManager instead of their own Update; the manager only
/// finds instances placed under it in the hierarchy.
/// </summary>
public class CameraControlBase : GameBehaviour {

    #region Private / Protected Fields
    
    private CameraManager manager;

    #endregion
    

    #region Unity Methods
    
    /// <summary> Awake is used to initialize any variables or game state before the game starts.
    /// Awake is called only once during the lifetime of the script instance.
    /// Awake is called after all objects are initialized so you can safely speak to other objects or query them using eg. GameObject.FindWithTag </summary>
    protected override void Awake() {
        base.Awake();

        // Null when no CameraManager sits above this object, in which case Manager returns null.
        manager = GetComponentInParent<CameraManager>();
    }

    /// <summary> OnEnable is called just after the object is enabled.
    /// This happens when an object is made active.
    /// OnEnable may be called after the object is loaded, when the script is loaded,
    /// or after calling GameObject.SetActive(true) or Behaviour.enabled = true. </summary>
    protected override void OnEnable() {
        base.OnEnable();
    }

    /// <summary> OnDisable is called when the object becomes disabled or inactive.
    /// This happens when a GameObject is destroyed, when the scene
    /// containing the GameObject is unloaded, or after calling GameObject.SetActive(false)
    /// or Behaviour.enabled = false. </summary>
    protected override void OnDisable() {
        base.OnDisable();
    }

    /// <summary> Start is called on the frame when the script is enabled just before any of the Update methods are called the first time. </summary>
    protected override void Start() {
        base.Start();
    }

    #endregion


    /// <summary>
    /// Called once per LateUpdate in hierarchy order; changes made to the data are applied after
    /// all controllers have run.
    /// </summary>
    public virtual void OnUpdate(CameraData _data) { }

    #region Properties
    
    public CameraManager Manager { get { return manager; }  }

    #endregion
}
