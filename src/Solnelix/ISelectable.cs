namespace Solnelix
{
    using UnityEngine;

    /// <summary>
    /// An object that can be selected and then given commands.
    /// @ref FindInteractableObjects calls these on every ISelectable component of the selected
    /// object.
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// The object has become the current selection.
        /// </summary>
        void OnSelect();

        /// <summary>
        /// The object has stopped being the current selection. Always called before the next
        /// object's OnSelect.
        /// </summary>
        void OnDeselect();

        /// <summary>
        /// The command input was released while this object was selected.
        /// </summary>
        /// <param name="_target">The object hovered when the command was given; null for empty space.</param>
        void OnCommand(GameObject _target);
    }
}
