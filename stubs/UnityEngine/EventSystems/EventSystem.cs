// Stand-in for UnityEngine.EventSystems.EventSystem (plain engine stand-in): the current selection
// and the UI object under the pointer. There is no UI raycast: the host says which UI object the
// mouse is over (SetPointerOver) and clicks UI objects (Click), and the pointer events go to the
// objects' handlers through ExecuteEvents as Unity's input module sends them.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        GameObject selected;
        GameObject pointerOver;
        bool selecting;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        void OnEnable() { systems.Add(this); }
        void OnDisable() { systems.Remove(this); }

        #region Selection
        public GameObject currentSelectedGameObject { get { return selected != null ? selected : null; } }

        /// <summary>Deselects the current object (IDeselectHandler) and selects _selected (ISelectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject) return;
            selecting = true;
            ExecuteEvents.Execute(currentSelectedGameObject, new BaseEventData(this), ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.selectHandler);
            selecting = false;
        }
        #endregion

        #region Pointer
        /// <summary>True while the host has a (live, active) UI object under the mouse.</summary>
        public bool IsPointerOverGameObject() { return pointerOver != null && pointerOver.activeInHierarchy; }

        /// <summary>
        /// Host side: the UI object now under the mouse, or null for none. Sends pointer exit to
        /// the old object and its parents and pointer enter to the new one and its parents, up to
        /// the parent they share, as Unity does.
        /// </summary>
        public void SetPointerOver(GameObject _target)
        {
            if (_target == pointerOver) return;
            PointerEventData data = NewPointerData();
            Transform common = CommonParent(pointerOver, _target);
            for (Transform t = pointerOver != null ? pointerOver.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            pointerOver = _target;
            for (Transform t = _target != null ? _target.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        /// <summary>
        /// Host side: a left click on _target. The pointer moves onto it (and stays there), then
        /// pointer down, up and click go to the first object up its hierarchy that handles each,
        /// and a press outside the current selection clears it, as Unity's input module does.
        /// </summary>
        public void Click(GameObject _target)
        {
            if (_target == null) return;
            SetPointerOver(_target);
            PointerEventData data = NewPointerData();

            if (ExecuteEvents.GetEventHandler<ISelectHandler>(_target) != currentSelectedGameObject)
                SetSelectedGameObject(null);

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(_target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(_target);

            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (pressed != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(_target) == pressed)
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
        }

        PointerEventData NewPointerData()
        {
            return new PointerEventData(this) { position = Input.mousePosition, button = PointerEventData.InputButton.Left };
        }

        static Transform CommonParent(GameObject _a, GameObject _b)
        {
            if (_a == null || _b == null) return null;
            for (Transform t = _a.transform; t != null; t = t.parent)
                if (_b.transform.IsChildOf(t)) return t;
            return null;
        }
        #endregion
    }
}
