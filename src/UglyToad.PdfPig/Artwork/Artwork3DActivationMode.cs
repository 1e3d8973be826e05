namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The circumstance that activates 3D artwork.
/// </summary>
public enum Artwork3DActivationMode
{
    /// <summary>
    /// Activated by an explicit user action or script.
    /// </summary>
    Explicit,

    /// <summary>
    /// Activated when the page is opened.
    /// </summary>
    PageOpen,

    /// <summary>
    /// Activated when the page becomes visible.
    /// </summary>
    PageVisible
}
