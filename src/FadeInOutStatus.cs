/// <summary>
/// Different states that we can assign to an ingame Object that has a renderer. 
/// Controlled by Fader.cs
/// </summary>
public enum FadeInOutStatus
{
    /// <summary>
    /// The Object will fade completely into view and remain that way
    /// </summary>
    In,
    /// <summary>
    /// The Object will fade completely out of view and remain that way
    /// </summary>
    Out,
    /// <summary>
    /// The Object will fade completely into view, pause for 5 seconds and then
    /// fade completely out of view.
    /// </summary>
    InOut,
    /// <summary>
    /// The Object will fade completely into view, remaining that way until a
    /// collision happens. Once a collision happens the object will fade completely out of view.
    /// </summary>
    In_OutAfterCollision,
    /// <summary>
    /// The Object will fade completely into view, remaining that way until a
    /// collision happens. Once a collision happens the object will fade completely out of view.
    /// </summary>
    InAfterCollision,
    /// <summary>
    /// The Object will fade completely out of view, remaining that way until a 
    /// collision happens. Once a collision happens the object will fade completely into view.
    /// </summary>
    OutAfterCollision,
    /// <summary>
    /// The Object will fade completely out of view, remaining that way until a 
    /// collision happens. Once a collision happens the object will fade completely out of view.
    /// It will repeat this as needed.
    /// </summary>
    InOutAfterCollision
}
