using UnityEngine;

/// <summary>
/// Interface that allows an object to check if they are able to be selected or not.
/// Disallowed objects will be ignored from high-light and selection.
/// </summary>
public interface ISelectableCondition
{
    /// <summary>
    /// Checks if object should be allowed to be selected from the current position.
    /// </summary>
    /// <returns>Returns if the object is able to be selected.</returns>
    bool AllowSelection();
}
