/*
 * Turns pointer input or VR gaze into hover, click, selection and command calls on scene objects.
 * Each Update casts a ray from the camera through the mouse, or along the camera's forward axis in
 * VR, finds the IInteractable or ISelectable owner of the hit collider and moves the hover to it.
 * The select, issue-command and deselect bindings then route to Click, Select, Deselect and
 * Command. The hovered object and the selected object are two fields that HoverEnter and
 * HoverExit, and Select and Deselect, keep in step with the callbacks they raise.
 */
using System.Collections.Generic;
using Game.Abilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Solnelix
{
    [AdvancedInspector.AdvancedInspector(false, false)]
    public class FindInteractableObjects : MonoBehaviour
    {
        /// <summary>
        /// Layers the hover ray can hit; a hit must also be in uiMask to count.
        /// </summary>
        [AdvancedInspector.Inspect]
        public LayerMask mask;
        /// <summary>
        /// The currently hovered object; every HoverExit call resets it to null.
        /// </summary>
        [AdvancedInspector.Inspect, AdvancedInspector.ReadOnly]
        public GameObject interactable;
        /// <summary>
        /// The currently selected object, changed only through Select and Deselect.
        /// </summary>
        [AdvancedInspector.Inspect, AdvancedInspector.ReadOnly]
        private GameObject selectable;
        [AdvancedInspector.Inspect]
        public LayerMask uiMask;

        private Camera cam;
        /// <summary>
        /// Each Awake overwrites this, so Instance returns the last component to wake.
        /// </summary>
        private static FindInteractableObjects fio;
        public UnityEvent onClick = new UnityEvent();
        public OnGameObjectClick onGameObjectClick;

        public delegate void OnGameObjectClick(GameObject _go);

        // Awake.
        private void Awake()
        {
            // Needs a Camera on the same GameObject; MouseFloorPosition uses Camera.main instead.
            cam = GetComponent<Camera>();
            fio = this;
        }

        // Physics.
        private void FixedUpdate()
        {

        }


        // Update.
        private void Update()
        {
            // Find if we hover another one.
            if(!EventSystem.current.IsPointerOverGameObject() && Cutscene.current == null)
            {
                RaycastHit raycastHit;
                Ray ray = new Ray();

                // On desktop the ray goes through the mouse position; in VR it follows the
                // camera's forward direction.
                if (!VRManager.Instance.vrEnabled)
                {
                    ray = cam.ScreenPointToRay(Input.mousePosition);
                }
                else
                {
                    ray = new Ray(cam.transform.position, cam.transform.forward);
                    Debug.DrawRay(cam.transform.position, cam.transform.forward, Color.red);
                }
                Vector3 directionPoint = ray.origin + (ray.direction * 3);

                GameObject foundInteractable = null;
                if(Physics.Raycast(ray, out raycastHit, 100, mask))
                {
                    GameObject locatedGameObject = raycastHit.collider.gameObject;
                    // Shift binds tighter than &, so this tests the hit layer's bit in uiMask; for
                    // example, layer 5 gives 32, which passes only if uiMask includes layer 5.
                    if((1 << locatedGameObject.layer & uiMask) > 0)
                    {
                        // Get Interactable.
                        IInteractable interactableObj = locatedGameObject.GetComponentInParent<IInteractable>();
                        // An IInteractable owner takes priority, and ISelectable is checked only
                        // when none is found; both are searched on the hit object and its
                        // ancestors, and the owner's GameObject is kept.
                        if(interactableObj != null)
                        {
                            foundInteractable = ((MonoBehaviour)interactableObj).gameObject;
                        }
                        else
                        {
                            ISelectable selectableObj = locatedGameObject.GetComponentInParent<ISelectable>();
                            if(selectableObj != null)
                                foundInteractable = ((MonoBehaviour)selectableObj).gameObject;
                        }
                    }
                }
                else
                    foundInteractable = null;

                // Hover callbacks fire only when the hovered object changes, including a change to
                // null after a miss.
                if(foundInteractable != interactable)
                    // New hover..
                    HoverEnter(foundInteractable);
            }
            else
            {
                // Not on object any more.
                if(interactable != null)
                    HoverExit(interactable);
            }

            // Clicks and commands are ignored while the pointer is over UI or a cutscene runs, but
            // the deselect binding further down is not.
            if (!EventSystem.current.IsPointerOverGameObject() && Cutscene.current == null)
            {
                if (PlayerBindings.Instance.PlayerActions.select.WasReleased)
                {
                    // Click runs before any selection check, even with nothing hovered, so onClick
                    // fires on every select release outside UI.
                    Click(interactable);
                    var shouldSelect = false;
                    // Selection needs an ISelectable on the hovered object itself, not on a
                    // parent, and a target other than the current selection; clicking the current
                    // selection again does nothing.
                    if (interactable != null && interactable.GetComponent<ISelectable>() != null)
                    {
                        if (interactable != selectable)
                        {
                            ISelectableCondition[] components = interactable.GetComponents<ISelectableCondition>();

                            // AllowSelection and every ISelectableCondition must all agree, so a
                            // single refusing condition cancels the selection.
                            if (AllowSelection(interactable))
                            {
                                shouldSelect = true;
                            }

                            foreach (ISelectableCondition isc in components)
                            {
                                if (!isc.AllowSelection())
                                    shouldSelect = false;
                            }

                            if (shouldSelect)
                            {
                                // We can select this.
                                // Deselect this, select the other...
                                Select(interactable);
                            }

                        }
                    }
                    else
                    {
                        // Not in turn, don't do stupid selection shit.
                        if (AllowSelection(interactable))
                        {
                            // Reached when nothing selectable is hovered; on desktop, if selection
                            // is allowed, the click clears both the selection and the hover, while
                            // in VR both are kept.
                            if (!VRManager.Instance.vrEnabled)
                            {
                                // Deselect this.
                                Deselect(selectable);
                                // Stop hovering this.
                                HoverExit(interactable);
                            }
                        }
                    }
                }
                else if (PlayerBindings.Instance.PlayerActions.issueCommand.WasReleased)
                {
                    // Issue command.
                    Command(selectable, interactable);
                }
            }
            // Works even over UI or during a cutscene, dropping both the selection and the hover.
            if (PlayerBindings.Instance.PlayerActions.deselect.WasReleased)
            {
                Deselect(selectable);
                HoverExit(interactable);
            }
        }

        /// <summary>
        /// Calls HoverExit on the old target first, which raises its exit callbacks and nulls the
        /// field, then stores the new target and raises OnHoverEnter on each IInteractable it
        /// carries.
        /// </summary>
        public void HoverEnter(GameObject _interactable)
        {
            // Don't hover new item yet, call hover exit, which will set it properly to null.
            HoverExit(interactable);
            // Set our new hover..
            interactable = _interactable;
            if(_interactable != null) 
            {
                var components = _interactable.GetComponents<IInteractable>();
                
                foreach(IInteractable interact in components)
                {
                    interact.OnHoverEnter();
                }
            }          
        }

        public void HoverExit(GameObject _interactable)
        {
            // The field is cleared whatever is passed, so HoverExit(null) drops the current hover
            // without raising callbacks.
            interactable = null;
            if(_interactable != null)
            {
                var components = _interactable.GetComponents<IInteractable>();
                foreach (IInteractable interact in components)
                {
                    interact.OnHoverExit();
                }
            }
        }

        /// <summary>
        /// OnClick on each IInteractable and then onGameObjectClick are raised only for a non-null
        /// target, while onClick fires in every case.
        /// </summary>
        public void Click(GameObject _interactable)
        {
            if(_interactable != null)
            {
                var components = _interactable.GetComponents<IInteractable>();
                foreach(IInteractable interact in components)
                {
                    interact.OnClick();
                }

                if (onGameObjectClick != null)
                    onGameObjectClick.Invoke(_interactable);
            }
            onClick.Invoke();
        }

        /// <summary>
        /// The old selection is deselected first, so its OnDeselect runs before the new OnSelect;
        /// the global onSelect event fires even when the new selection is null.
        /// </summary>
        public void Select(GameObject _gameObject)
        {
            // Deselect current..
            Deselect(selectable);

            // Change selection..
            selectable = _gameObject;

            if(_gameObject != null)
            {
                var components = _gameObject.GetComponents<ISelectable>();
                foreach(ISelectable selectable in components)
                {
                    selectable.OnSelect();
                }
            }

            if(GlobalEventsManager.Instance.onSelect != null)
                GlobalEventsManager.Instance.onSelect.Invoke(_gameObject);
        }

        public void Deselect(GameObject _gameObject)
        {
            if(_gameObject != null)
            {
                // The field is cleared for any non-null argument, even one that is not the current
                // selection; a null argument leaves it unchanged.
                selectable = null;
                var components = _gameObject.GetComponents<ISelectable>();
                foreach(ISelectable selectable in components)
                    selectable.OnDeselect();
            }
        }

        /// <summary>
        /// Passes the hovered object, which may be null, to each ISelectable on the commanded
        /// object; nothing happens when that object is null.
        /// </summary>
        public void Command(GameObject _commanded, GameObject _parameter)
        {
            if(_commanded != null)
            {
                var components = _commanded.GetComponents<ISelectable>();
                foreach(ISelectable selectable in components)
                    selectable.OnCommand(_parameter);
            }
        }

        public GameObject Selectable
        {
            get{ return selectable; }
            // Assignment goes through Select, so the deselect and select callbacks and the global
            // event all fire.
            set { Select(value);}
        }

        public GameObject Interactable 
        { 
            get { return interactable; }
        }

        public Vector3 MouseFloorPosition()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit rch;
            // If no Floor collider is hit within 100 units, rch stays at its default and
            // Vector3.zero is returned.
            Physics.Raycast(ray, out rch, 100, 1 << LayerMask.NameToLayer("Floor"));
            return rch.point;
        }

        public static FindInteractableObjects Instance
        {
            get { return fio; }
        }

        // Used to prevent selection of objects while alien is picking.
        public bool AllowSelection(GameObject _target)
        {
            // Any entity with an ability instance that is picking blocks all selection, whatever
            // the target.
            List<Entity> entityPickers = LifeformManager.Instance.allEntities.FindAll(x => x != null && x.Abilities != null && x.Abilities.Instances.Exists(y => y != null && y.IsPicking));
            if (entityPickers.Count > 0)
                return false;

            if (_target != null)
            {
                var entity = _target.GetComponent<Entity>();
                if (entity != null)
                {
                    if (entity.UI != null && !entity.UI.CanBeSelected)
                        return false;

                    var gridObject = entity.GridObject;
                    // An entity can be selected only on the alien turn and only while it stands on
                    // a tile whose fog-of-war state is Visible; a null target or a target without
                    // an Entity is allowed.
                    return TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien &&
                           gridObject != null &&
                           gridObject.tile != null &&
                           gridObject.tile.TileFOW.FOWState == TileVisibilityState.Visible;
                }
            }
            return true;
        }
    }
}
