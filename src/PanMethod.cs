/// <summary>
/// This is used within the CommandFlyTo.cs to allow us to set a predetermined speed 
/// where the CommandFlyTo acts as a the Pan command within Valkyria Chronicles 3. Or it can
/// set the time it takes to travel to the target.
/// </summary>
public enum PanMethod
{
    /// <summary>
    /// SetSpeed fixes the travel speed. SetTime fixes the travel duration whatever the distance.
    /// </summary>
    SetSpeed,
    SetTime
}
