using UnityEngine.EventSystems;

namespace SRF.UI
{
    using UnityEngine;

    /// <summary>
    /// Prevents a gameobject from ever submitting a <see cref="UnityEngine.UI.Selectable">selectable</see>.
    /// </summary>
    /// <remarks> Any GameObject with this component becomes un-selectable in the UI; when the UI system selects it, the selection is cleared. </remarks>
    [AddComponentMenu("SRF/UI/Unselectable")]
    public sealed class Unselectable : SRMonoBehaviour, ISelectHandler 
    {
        private bool _suspectedSelected;

        /// <summary>
        /// This only sets a flag. The selection is cleared later in Update, on the next frame, and
        /// not while the event is still being dispatched.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            _suspectedSelected = true;
        }

        void Update()
        {
            if (!_suspectedSelected)
            {
                return;
            }

            // This clears only while this object is still the current selection, so if something
            // else was selected in between, that selection is kept.
            if (EventSystem.current.currentSelectedGameObject == CachedGameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            _suspectedSelected = false;
        }
    }
}
