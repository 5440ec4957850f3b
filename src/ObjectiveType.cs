public enum ObjectiveType
{
    /// <summary>
    /// Main is value 0, so an unset objective type counts as Main.
    /// </summary>
    Main,
    /// <summary>
    /// Optional Objectives are TBD.
    /// </summary>
    Optional
}
