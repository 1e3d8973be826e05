namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A camera projection model.
/// </summary>
public enum Artwork3DProjectionType
{
    /// <summary>
    /// A perspective projection.
    /// </summary>
    Perspective,

    /// <summary>
    /// An orthographic projection.
    /// </summary>
    Orthographic
}
