namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A U3D camera projection model.
/// </summary>
public sealed class Artwork3DProjection
{
    /// <summary>
    /// The projection model type.
    /// </summary>
    public Artwork3DProjectionType Type { get; }

    /// <summary>
    /// How the near and far clipping planes are defined.
    /// </summary>
    public Artwork3DClippingStyle ClippingStyle { get; }

    /// <summary>
    /// The distance from the camera to the far clipping plane.
    /// </summary>
    public double? Far { get; }

    /// <summary>
    /// The distance from the camera to the near clipping plane.
    /// </summary>
    public double? Near { get; }

    /// <summary>
    /// The horizontal camera field of view, in degrees.
    /// </summary>
    public double? FieldOfView { get; }

    /// <summary>
    /// The reference for perspective camera field of view.
    /// </summary>
    public Artwork3DScaling PerspectiveScaling { get; }

    /// <summary>
    /// The perspective view scale when specified with a number rather than a name.
    /// </summary>
    public double? PerspectiveScalingValue { get; }

    /// <summary>
    /// The orthographic view scale.
    /// </summary>
    public double OrthographicScale { get; }

    /// <summary>
    /// The coordinate system referenced by the orthographic view scaling.
    /// </summary>
    public Artwork3DScaling OrthographicBinding { get; }

    /// <summary>
    /// Values are stored as given; the parser has already applied the defaults, such as an
    /// orthographic scale of 1 when /OS is absent.
    /// </summary>
    internal Artwork3DProjection(
        Artwork3DProjectionType type,
        Artwork3DClippingStyle clippingStyle,
        double? far,
        double? near,
        double? fieldOfView,
        Artwork3DScaling perspectiveScaling,
        double? perspectiveScalingValue,
        double orthographicScale,
        Artwork3DScaling orthographicBinding)
    {
        Type = type;
        ClippingStyle = clippingStyle;
        Far = far;
        Near = near;
        FieldOfView = fieldOfView;
        PerspectiveScaling = perspectiveScaling;
        PerspectiveScalingValue = perspectiveScalingValue;
        OrthographicScale = orthographicScale;
        OrthographicBinding = orthographicBinding;
    }
}
