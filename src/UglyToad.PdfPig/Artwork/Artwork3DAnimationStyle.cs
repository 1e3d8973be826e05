namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// ISO 32000-2, Table 289. The AS entry of a 3D annotation.
/// </summary>
public sealed class Artwork3DAnimationStyle
{
    /// <summary>
    /// The animation type. <see cref="Artwork3DAnimationType.None"/> when absent.
    /// </summary>
    public Artwork3DAnimationType Type { get; }

    /// <summary>
    /// The number of times to repeat the animation.
    /// </summary>
    public int PlayCount { get; }

    /// <summary>
    /// Multiplies the artwork's own timings.
    /// </summary>
    public double TimeMultiplier { get; }

    /// <summary>
    /// No animation at all.
    /// </summary>
    public static Artwork3DAnimationStyle None { get; } =
        new Artwork3DAnimationStyle(Artwork3DAnimationType.None, 0, 1.0);

    /// <summary>
    /// PlayCount is passed as given; rich media animation uses -1 for a missing count, so negative
    /// values can occur.
    /// </summary>
    internal Artwork3DAnimationStyle(Artwork3DAnimationType type, int playCount, double timeMultiplier)
    {
        Type = type;
        PlayCount = playCount;
        TimeMultiplier = timeMultiplier;
    }
}
