namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The reference of a projection's scale.
/// </summary>
public enum Artwork3DScaling
{
    /// <summary>
    /// The width of the annotation.
    /// </summary>
    Width,

    /// <summary>
    /// The height of the annotation.
    /// </summary>
    Height,

    /// <summary>
    /// The smaller of width and height.
    /// </summary>
    Min,

    /// <summary>
    /// The larger of width and height.
    /// </summary>
    Max,

    /// <summary>
    /// Absolute units.
    /// </summary>
    Absolute,

    /// <summary>
    /// A number given in place of a name.
    /// </summary>
    Value
}
