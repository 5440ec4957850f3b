namespace Solnelix
{
    /// <summary>
    /// An object under the mouse that reacts to being hovered and clicked.
    /// @ref FindInteractableObjects calls these on every IInteractable component of the object
    /// it finds under the cursor.
    /// </summary>
    public interface IInteractable
    {
        /// <summary>
        /// The cursor has moved onto the object. Called once per new hover, not every frame.
        /// </summary>
        void OnHoverEnter();

        /// <summary>
        /// The cursor has left the object, or the hover was cleared.
        /// </summary>
        void OnHoverExit();

        /// <summary>
        /// The select input was released while the object was hovered.
        /// </summary>
        void OnClick();
    }
}
