namespace UglyToad.PdfPig.Artwork;

using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Tokens;

/// <summary>
/// ISO 32000-2, Table 304. The BG entry of a 3D annotation.
/// </summary>
public sealed class Artwork3DBackground
{
    /// <summary>
    /// Single RGB color value.
    /// </summary>
    public RGBColor Color { get; }

    /// <summary>
    /// True to cover the entire annotation rather than just the ViewBox.
    /// </summary>
    public bool EntireAnnotation { get; }

    /// <summary>
    /// The color space of the color value, or <c>null</c>.
    /// </summary>
    public IToken? ColorSpace { get; }

    /// <summary>
    /// Takes the color already converted to RGB, with any color space token carried alongside it
    /// unchanged.
    /// </summary>
    internal Artwork3DBackground(RGBColor color, bool entireAnnotation, IToken? colorSpace)
    {
        Color = color;
        EntireAnnotation = entireAnnotation;
        ColorSpace = colorSpace;
    }
}
