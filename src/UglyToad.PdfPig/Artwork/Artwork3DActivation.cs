namespace UglyToad.PdfPig.Artwork;

using UglyToad.PdfPig.Tokens;

/// <summary>
/// ISO 32000-2, Table 289. The A and D entries of a 3D annotation.
/// </summary>
public sealed class Artwork3DActivation
{
    /// <summary>
    /// The circumstance that activates the annotation.
    /// </summary>
    public Artwork3DActivationMode Mode { get; }

    /// <summary>
    /// The initial instantiation state on activation.
    /// </summary>
    public Artwork3DInstanceState ActivationState { get; }

    /// <summary>
    /// The circumstance that deactivates the annotation.
    /// </summary>
    public Artwork3DDeactivationMode DeactivationMode { get; }

    /// <summary>
    /// The target instantiation state on deactivation.
    /// </summary>
    public Artwork3DInstanceState DeactivationState { get; }

    /// <summary>
    /// Whether a toolbar should be shown.
    /// </summary>
    public bool ShowToolbar { get; }

    /// <summary>
    /// Whether a full navigation panel should be shown.
    /// </summary>
    public bool ShowNavigationPanel { get; }

    /// <summary>
    /// Embedded or windowed presentation.
    /// </summary>
    public Artwork3DPresentationStyle Style { get; }

    /// <summary>
    /// Window configuration for a windowed presentation, or <c>null</c>.
    /// </summary>
    public DictionaryToken? Window { get; }

    /// <summary>
    /// Whether the rendering canvas should use a transparent background.
    /// </summary>
    public bool Transparent { get; }

    /// <summary>
    /// The defaults applying when a 3D annotation has no A entry.
    /// </summary>
    public static Artwork3DActivation Default { get; } = new Artwork3DActivation(
        Artwork3DActivationMode.Explicit,
        Artwork3DInstanceState.Live,
        Artwork3DDeactivationMode.PageInvisible,
        Artwork3DInstanceState.Uninstantiated,
        true,
        false,
        Artwork3DPresentationStyle.Embedded,
        null,
        false);

    internal Artwork3DActivation(
        Artwork3DActivationMode mode,
        Artwork3DInstanceState activationState,
        Artwork3DDeactivationMode deactivationMode,
        Artwork3DInstanceState deactivationState,
        bool showToolbar,
        bool showNavigationPanel,
        Artwork3DPresentationStyle style,
        DictionaryToken? window,
        bool transparent)
    {
        Mode = mode;
        ActivationState = activationState;
        DeactivationMode = deactivationMode;
        DeactivationState = deactivationState;
        ShowToolbar = showToolbar;
        ShowNavigationPanel = showNavigationPanel;
        Style = style;
        Window = window;
        Transparent = transparent;
    }
}
