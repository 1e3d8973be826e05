namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The instantiation state of 3D artwork.
/// </summary>
public enum Artwork3DInstanceState
{
    /// <summary>
    /// Not instantiated.
    /// </summary>
    Uninstantiated,

    /// <summary>
    /// Instantiated but not running.
    /// </summary>
    Instantiated,

    /// <summary>
    /// Instantiated and running.
    /// </summary>
    Live
}
