namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The kind of an animation style.
/// </summary>
public enum Artwork3DAnimationType
{
    /// <summary>
    /// No animation.
    /// </summary>
    None,

    /// <summary>
    /// Frames played forward, start to end.
    /// </summary>
    Linear,

    /// <summary>
    /// Frames played forward then backward.
    /// </summary>
    Oscillating
}
