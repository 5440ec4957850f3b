/// <summary>
/// The wave shapes that can drive an animated value.
/// </summary>
public enum enWaveFunctions
{
    /// <summary>
    /// The first five are periodic shapes. Noise is the only one that is not.
    /// </summary>
    sinus,
    triangle,
    square,
    sawtooth,
    inverted_saw,
    noise
}
