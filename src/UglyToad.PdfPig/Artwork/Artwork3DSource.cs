namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// Where 3D artwork came from.
/// </summary>
public enum Artwork3DSource
{
    /// <summary>
    /// A 3D annotation's /3DD stream.
    /// </summary>
    Annotation3D,

    /// <summary>
    /// An asset of a rich media annotation's 3D configuration.
    /// </summary>
    RichMedia
}
