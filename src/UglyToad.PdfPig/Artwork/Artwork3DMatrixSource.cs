namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// Where a view's camera-to-world matrix comes from.
/// </summary>
public enum Artwork3DMatrixSource
{
    /// <summary>
    /// No matrix is given.
    /// </summary>
    None,

    /// <summary>
    /// The view's /C2W entry.
    /// </summary>
    Matrix,

    /// <summary>
    /// The view node named by the view's /U3DPath.
    /// </summary>
    U3DPath
}
