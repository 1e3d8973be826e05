using UglyToad.PdfPig.Graphics.Colors;

namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A U3D rendering style.
/// </summary>
public sealed class Artwork3DRenderMode
{
    /// <summary>
    /// The rendering style type.
    /// </summary>
    public Artwork3DRenderModeType Type { get; }

    /// <summary>
    /// The original rendering style name.
    /// </summary>
    public string? Name { get; }

    /// <summary>
    /// The wireframe, bounding-box or selected illustration-edge color.
    /// </summary>
    public RGBColor? AuxiliaryColor { get; }

    /// <summary>
    /// The face color, or <see langword="null"/> when <see cref="FaceColorIsBackground"/> is true.
    /// </summary>
    public RGBColor? FaceColor { get; }

    /// <summary>
    /// Whether face color is the viewer background color.
    /// </summary>
    public bool FaceColorIsBackground { get; }

    /// <summary>
    /// The base mesh opacity.
    /// </summary>
    public double? Opacity { get; }

    /// <summary>
    /// The crease angle value for the illustration rendering styles.
    /// </summary>
    public double? CreaseValue { get; }

    /// <summary>
    /// Type is Unknown for an unrecognised subtype, while name keeps the raw subtype, or null if it
    /// is absent.
    /// </summary>
    internal Artwork3DRenderMode(
        Artwork3DRenderModeType type,
        string? name,
        RGBColor? auxiliaryColor,
        RGBColor? faceColor,
        bool faceColorIsBackground,
        double? opacity,
        double? creaseValue)
    {
        Type = type;
        Name = name;
        AuxiliaryColor = auxiliaryColor;
        FaceColor = faceColor;
        FaceColorIsBackground = faceColorIsBackground;
        Opacity = opacity;
        CreaseValue = creaseValue;
    }

    /// <inheritdoc />
    public override string ToString() => Name ?? Type.ToString();
}
