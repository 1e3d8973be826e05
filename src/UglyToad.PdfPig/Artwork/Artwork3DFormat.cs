namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// The format of 3D artwork data.
/// </summary>
public enum Artwork3DFormat
{
    /// <summary>
    /// A format the library does not recognise.
    /// </summary>
    Unknown,

    /// <summary>
    /// Universal 3D, ECMA-363.
    /// </summary>
    U3D,

    /// <summary>
    /// Product Representation Compact, ISO 14739-1.
    /// </summary>
    Prc
}
