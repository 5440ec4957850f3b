/// <summary>
/// The current status of an objective (Level specific: Evaluation Panel)
/// </summary>
public enum ObjectiveStatus
{
    /// <summary>
    /// Objective is not revealed in the FriendlyStatusPanel.
    /// </summary>
    Hidden = 0,
    /// <summary>
    /// Objective is revealed in the FriendlyStatusPanel. (InProgress)
    /// </summary>
    Revealed = 1,
    /// <summary>
    /// Objective is complete.
    /// </summary>
    Completed = 2,
    /// <summary>
    /// Objective is failed.
    /// </summary>
    Failed = 3
}
