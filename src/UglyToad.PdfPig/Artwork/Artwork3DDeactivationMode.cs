namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The circumstance that deactivates 3D artwork.
/// </summary>
public enum Artwork3DDeactivationMode
{
    /// <summary>
    /// Deactivated by an explicit user action or script.
    /// </summary>
    Explicit,

    /// <summary>
    /// Deactivated when the page is closed.
    /// </summary>
    PageClose,

    /// <summary>
    /// Deactivated when the page becomes invisible.
    /// </summary>
    PageInvisible
}
