using System.Collections.Generic;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A named initial view for an embedded 3D stream.
/// </summary>
public sealed class Artwork3DView
{
    /// <summary>
    /// The view dictionary.
    /// </summary>
    public DictionaryToken ViewDictionary { get; }

    /// <summary>
    /// The text string used by scripts to name the view.
    /// </summary>
    public string? ExternalName { get; }

    /// <summary>
    /// The internal name used by the 3D stream renderer.
    /// Falls back to <see cref="ExternalName"/> when no internal name is given.
    /// </summary>
    public string? InternalName { get; }

    /// <summary>
    /// The source for the camera-to-world matrix.
    /// </summary>
    public Artwork3DMatrixSource MatrixSource { get; }

    /// <summary>
    /// The explicit camera-to-world matrix, when present.
    /// </summary>
    public Artwork3DMatrix? CameraToWorld { get; }

    /// <summary>
    /// The named U3D object path used when <see cref="MatrixSource"/> is
    /// <see cref="Artwork3DMatrixSource.U3DPath"/>.
    /// </summary>
    public IReadOnlyList<string> U3DPath { get; }

    /// <summary>
    /// The default viewpoint distance from the target center of orbit.
    /// </summary>
    public double? CenterOfOrbit { get; }

    /// <summary>
    /// The projection model.
    /// </summary>
    public Artwork3DProjection? Projection { get; }

    /// <summary>
    /// The background settings.
    /// </summary>
    public Artwork3DBackground? Background { get; }

    /// <summary>
    /// The renderer rendering style.
    /// </summary>
    public Artwork3DRenderMode? RenderMode { get; }

    /// <summary>
    /// The renderer lighting scheme.
    /// </summary>
    public Artwork3DLightingScheme? LightingScheme { get; }

    /// <summary>
    /// The cross-sections.
    /// </summary>
    public IReadOnlyList<Artwork3DCrossSection> CrossSections { get; }

    /// <summary>
    /// Named model-node overrides.
    /// </summary>
    public IReadOnlyList<Artwork3DNode> Nodes { get; }

    /// <summary>
    /// Whether nodes are reset before the node overrides are applied.
    /// </summary>
    public bool ResetNodes { get; }

    /// <summary>
    /// The optional appearance stream drawn over the rendering.
    /// </summary>
    public StreamToken? Overlay { get; }

    /// <summary>
    /// The measurement description dictionaries.
    /// </summary>
    public IReadOnlyList<DictionaryToken> Measurements { get; }

    /// <summary>
    /// internalName already has the external-name fallback applied. The three list parameters are
    /// never null; an absent array is passed as an empty list.
    /// </summary>
    internal Artwork3DView(
        DictionaryToken viewDictionary,
        string? externalName,
        string? internalName,
        Artwork3DMatrixSource matrixSource,
        Artwork3DMatrix? cameraToWorld,
        IReadOnlyList<string> u3dPath,
        double? centerOfOrbit,
        Artwork3DProjection? projection,
        Artwork3DBackground? background,
        Artwork3DRenderMode? renderMode,
        Artwork3DLightingScheme? lightingScheme,
        IReadOnlyList<Artwork3DCrossSection> crossSections,
        IReadOnlyList<Artwork3DNode> nodes,
        bool resetNodes,
        StreamToken? overlay,
        IReadOnlyList<DictionaryToken> measurements)
    {
        ViewDictionary = viewDictionary;
        ExternalName = externalName;
        InternalName = internalName;
        MatrixSource = matrixSource;
        CameraToWorld = cameraToWorld;
        U3DPath = u3dPath;
        CenterOfOrbit = centerOfOrbit;
        Projection = projection;
        Background = background;
        RenderMode = renderMode;
        LightingScheme = lightingScheme;
        CrossSections = crossSections;
        Nodes = nodes;
        ResetNodes = resetNodes;
        Overlay = overlay;
        Measurements = measurements;
    }

    /// <inheritdoc />
    public override string ToString() => ExternalName ?? InternalName ?? "(unnamed view)";
}
