namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// How the near and far clipping planes are set.
/// </summary>
public enum Artwork3DClippingStyle
{
    /// <summary>
    /// Worked out by the viewer.
    /// </summary>
    AutomaticNearFar,

    /// <summary>
    /// Given by the projection's /N and /F.
    /// </summary>
    ExplicitNearFar
}
