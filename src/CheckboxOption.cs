/// <summary>
/// Represents a custom checkbox that can be checked or unchecked
/// </summary>
public enum CheckboxOption
{
    /// <summary>
    /// None is value 0, so an unset checkbox reads as None.
    /// </summary>
    None,
    Complete,
    Fail
}
