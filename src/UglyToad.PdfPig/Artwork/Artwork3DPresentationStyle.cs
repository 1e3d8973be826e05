namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// How 3D artwork is presented.
/// </summary>
public enum Artwork3DPresentationStyle
{
    /// <summary>
    /// Within the annotation's rectangle on the page.
    /// </summary>
    Embedded,

    /// <summary>
    /// In a separate window.
    /// </summary>
    Windowed
}
