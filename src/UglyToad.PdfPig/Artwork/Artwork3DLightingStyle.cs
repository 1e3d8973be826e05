namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A lighting scheme of 3D artwork.
/// </summary>
public enum Artwork3DLightingStyle
{
    /// <summary>
    /// A scheme the library does not recognise.
    /// </summary>
    Unknown,

    /// <summary>
    /// The lights of the artwork itself.
    /// </summary>
    Artwork,

    /// <summary>
    /// The None scheme.
    /// </summary>
    None,

    /// <summary>
    /// The White scheme.
    /// </summary>
    White,

    /// <summary>
    /// The Day scheme.
    /// </summary>
    Day,

    /// <summary>
    /// The Night scheme.
    /// </summary>
    Night,

    /// <summary>
    /// The Hard scheme.
    /// </summary>
    Hard,

    /// <summary>
    /// The Primary scheme.
    /// </summary>
    Primary,

    /// <summary>
    /// The Blue scheme.
    /// </summary>
    Blue,

    /// <summary>
    /// The Red scheme.
    /// </summary>
    Red,

    /// <summary>
    /// The Cube scheme.
    /// </summary>
    Cube,

    /// <summary>
    /// The CAD scheme.
    /// </summary>
    CAD,

    /// <summary>
    /// The Headlamp scheme.
    /// </summary>
    Headlamp
}
