/// <summary>
/// Used by the FocusManager.HighPriorityObject variable to determine current high priority object.
/// </summary>
public enum OverwritePriority
{
    /// <summary>
    /// Values are spaced by 100, which leaves room to insert levels between them without
    /// renumbering.
    /// </summary>
    None = 0,
    Sound = 100,
    Alert = 200,
    Sight = 300,
    Hit = 400
}
