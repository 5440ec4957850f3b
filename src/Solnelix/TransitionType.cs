namespace Solnelix
{
    /// <summary>
    /// How a @ref CameraPoint brings the camera to itself.
    /// </summary>
    public enum TransitionType
    {
        /// <summary>
        /// The camera jumps straight to the point.
        /// </summary>
        Cut,

        /// <summary>
        /// The camera moves to the point over the point's lerp duration.
        /// </summary>
        Lerp
    }
}
