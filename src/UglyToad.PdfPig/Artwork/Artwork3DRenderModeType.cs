namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A U3D rendering style.
/// </summary>
public enum Artwork3DRenderModeType
{
    /// <summary>
    /// A style the library does not recognise.
    /// </summary>
    Unknown,

    /// <summary>
    /// The Solid style.
    /// </summary>
    Solid,

    /// <summary>
    /// The SolidWireframe style.
    /// </summary>
    SolidWireframe,

    /// <summary>
    /// The Transparent style.
    /// </summary>
    Transparent,

    /// <summary>
    /// The TransparentWireframe style.
    /// </summary>
    TransparentWireframe,

    /// <summary>
    /// The BoundingBox style.
    /// </summary>
    BoundingBox,

    /// <summary>
    /// The TransparentBoundingBox style.
    /// </summary>
    TransparentBoundingBox,

    /// <summary>
    /// The TransparentBoundingBoxOutline style.
    /// </summary>
    TransparentBoundingBoxOutline,

    /// <summary>
    /// The Wireframe style.
    /// </summary>
    Wireframe,

    /// <summary>
    /// The ShadedWireframe style.
    /// </summary>
    ShadedWireframe,

    /// <summary>
    /// The HiddenWireframe style.
    /// </summary>
    HiddenWireframe,

    /// <summary>
    /// The Vertices style.
    /// </summary>
    Vertices,

    /// <summary>
    /// The ShadedVertices style.
    /// </summary>
    ShadedVertices,

    /// <summary>
    /// The Illustration style.
    /// </summary>
    Illustration,

    /// <summary>
    /// The SolidOutline style.
    /// </summary>
    SolidOutline,

    /// <summary>
    /// The ShadedIllustration style.
    /// </summary>
    ShadedIllustration
}
