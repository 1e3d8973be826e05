/*
 * Reads 3D artwork from either a 3D annotation or a rich media annotation. It exposes the
 * artwork's format, activation, animation and view settings, and decodes the artwork data and
 * script on demand. TryCreate checks its arguments and dispatches on the annotation type to one of
 * two builders. Each builder pulls entries from the annotation and artwork dictionaries through
 * Artwork3DParser, fills in defaults for absent entries and hands everything to the private
 * constructor. The scanner and filter provider are kept so that GetData and GetScript can decode
 * later and so that views are parsed only when first asked for. Views and DefaultView are cached
 * after their first computation under one shared lock, and the default view is resolved from raw
 * tokens that can point back into the parsed view list.
 */
namespace UglyToad.PdfPig.Artwork;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

/// <summary>
/// ISO 32000-2:2020, Section 13.6. 3D artwork
/// carried by a PDF 3D annotation or by a rich media
/// annotation.
/// </summary>
public sealed class Artwork3D
{
    /// <summary>
    /// Guards the lazily built views array and the default-view cache. DefaultView holds this lock
    /// while ResolveDefaultView reads Views, which may take it again on the same thread; C# lock is
    /// re-entrant, so this does not block.
    /// </summary>
    private readonly object sync = new object();
    private readonly IPdfTokenScanner scanner;
    private readonly ILookupFilterProvider filterProvider;
    /// <summary>
    /// The artwork stream itself: for a 3D annotation the stream found through 3DD, for rich media
    /// the embedded file stream of the chosen asset instance. GetData, StreamDictionary and
    /// EncodedLength all read from it.
    /// </summary>
    private readonly StreamToken stream;
    /// <summary>
    /// The OnInstantiate stream of a 3D annotation's artwork. Rich media always passes null, which
    /// makes HasScript false and GetScript return empty.
    /// </summary>
    private readonly StreamToken? script;
    /// <summary>
    /// Kept unparsed so that view parsing happens only when Views is first read; it holds VA of the
    /// 3D stream or Views of the rich media content.
    /// </summary>
    private readonly ArrayToken? viewArray;
    /// <summary>
    /// Raw, possibly indirect token naming the annotation-side default view: 3DV of a 3D annotation
    /// or the View entry of rich media activation. It is resolved only by ResolveDefaultView.
    /// </summary>
    private readonly IToken? annotationDefaultView;
    /// <summary>
    /// DV of the 3D stream. Rich media passes null, so its default view falls back to the first
    /// view when the activation View entry does not resolve.
    /// </summary>
    private readonly IToken? streamDefaultView;

    /// <summary>
    /// Where the artwork came from.
    /// </summary>
    public Artwork3DSource Source { get; }

    /// <summary>
    /// The resolved format of the artwork data.
    /// </summary>
    /// <remarks>
    /// A 3D stream names U3D or PRC in its Subtype. The format of a
    /// rich media asset is determined from the .u3d or .prc extension
    /// of its file name, otherwise from the signature of its data.
    /// </remarks>
    public Artwork3DFormat Format { get; }

    /// <summary>
    /// The format name as it appeared in the source: the
    /// stream Subtype for <see cref="Artwork3DSource.Annotation3D"/>,
    /// otherwise <c>null</c>.
    /// </summary>
    public string? FormatName { get; }

    /// <summary>
    /// The file name given for the artwork data, for a
    /// <see cref="Artwork3DSource.RichMedia"/> artwork.
    /// </summary>
    public string? FileName { get; }

    /// <summary>
    /// The reference of the 3DD entry when it is a dictionary
    /// carrying the artwork stream in its own 3DD entry.
    /// <c>null</c> when the artwork came directly from a 3DD stream
    /// or from a rich media annotation.
    /// </summary>
    public IndirectReference? InstanceKey { get; }

    /// <summary>
    /// The reference of the artwork stream when it is an
    /// indirect object, otherwise <c>null</c>.
    /// </summary>
    public IndirectReference? StreamReference { get; }

    /// <summary>
    /// The stream dictionary of the artwork stream.
    /// </summary>
    public DictionaryToken StreamDictionary => stream.StreamDictionary;

    /// <summary>
    /// The length in bytes of the stream data as stored in the
    /// document, before any filters are applied.
    /// </summary>
    public long EncodedLength => stream.Data.Length;

    /// <summary>
    /// The A and D activation settings.
    /// </summary>
    public Artwork3DActivation Activation { get; }

    /// <summary>
    /// The bounding box reserved within the page coordinate system
    /// for the object when it is not to appear anchored to the page,
    /// or <c>null</c>.
    /// </summary>
    public PdfRectangle? ViewBox { get; }

    /// <summary>
    /// Whether user interaction, such as mouse drag manipulation to
    /// rotate the object, is allowed.
    /// Defaults to <c>true</c>.
    /// </summary>
    public bool IsInteractive { get; }

    /// <summary>
    /// The sequence of animation frames played from initial activation.
    /// </summary>
    public Artwork3DAnimationStyle AnimationStyle { get; }

    /// <summary>
    /// The scale factors that convert the artwork's
    /// three-dimensional units to the default user-space unit, or
    /// <c>null</c> when the annotation carries no 3DU entry.
    /// </summary>
    public DictionaryToken? Units { get; }

    /// <summary>
    /// The color space of any color values embedded within the
    /// script or the artwork, or <c>null</c>.
    /// </summary>
    public IToken? ColorSpace { get; }

    /// <summary>
    /// Whether an <c>OnInstantiate</c> script is carried.
    /// </summary>
    public bool HasScript => script is not null;

    /// <summary>
    /// The 3D views carried by the artwork, in order.
    /// Empty when there is no view array or it carries nothing
    /// parseable.
    /// </summary>
    public IReadOnlyList<Artwork3DView> Views
    {
        get
        {
            // Fast path reads the cached array without the lock; once set, the field is never
            // replaced.
            var result = views;
            if (result is not null)
            {
                return result;
            }

            // Several callers may reach here while the cache is still null. The ??= inside the
            // lock means only the first of them parses the view array, and the others return that
            // same result.
            lock (sync)
            {
                return views ??= Artwork3DParser.ParseViews(viewArray, scanner);
            }
        }
    }

    private Artwork3DView[]? views;

    /// <summary>
    /// The default 3D view: the annotation's /3DV entry, otherwise the
    /// stream's /DV entry, otherwise the first of <see cref="Views"/>.
    /// <c>null</c> when the artwork has no view at all.
    /// </summary>
    public Artwork3DView? DefaultView
    {
        get
        {
            // A null view is a valid answer when the artwork has none. The separate
            // defaultViewResolved flag, rather than a null check, therefore records that
            // resolution already ran, and the whole check-and-set stays under the lock.
            lock (sync)
            {
                if (!defaultViewResolved)
                {
                    defaultView = ResolveDefaultView();
                    defaultViewResolved = true;
                }

                return defaultView;
            }
        }
    }

    private Artwork3DView? defaultView;
    private bool defaultViewResolved;

    /// <summary>
    /// Private, so instances come only from the two TryCreate builders, which supply parsed values
    /// and defaults. The raw view tokens and script are stored as given for later resolution or
    /// decoding.
    /// </summary>
    private Artwork3D(
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider,
        Artwork3DSource source,
        Artwork3DFormat format,
        string? formatName,
        string? fileName,
        StreamToken stream,
        IndirectReference? instanceKey,
        IndirectReference? streamReference,
        ArrayToken? viewArray,
        IToken? annotationDefaultView,
        IToken? streamDefaultView,
        Artwork3DActivation activation,
        PdfRectangle? viewBox,
        bool isInteractive,
        Artwork3DAnimationStyle animationStyle,
        DictionaryToken? units,
        IToken? colorSpace,
        StreamToken? script)
    {
        this.scanner = scanner;
        this.filterProvider = filterProvider;
        this.stream = stream;
        this.viewArray = viewArray;
        this.annotationDefaultView = annotationDefaultView;
        this.streamDefaultView = streamDefaultView;
        this.script = script;
        Source = source;
        Format = format;
        FormatName = formatName;
        FileName = fileName;
        InstanceKey = instanceKey;
        StreamReference = streamReference;
        Activation = activation;
        ViewBox = viewBox;
        IsInteractive = isInteractive;
        AnimationStyle = animationStyle;
        Units = units;
        ColorSpace = colorSpace;
    }

    /// <summary>
    /// Attempts to read the artwork of a PDF annotation.
    /// </summary>
    /// <param name="annotation">The parsed annotation.</param>
    /// <param name="scanner">Resolves indirect references.</param>
    /// <param name="filterProvider">Resolves the stream filters.</param>
    /// <param name="artwork">The artwork when found.</param>
    /// <returns><c>true</c> when the annotation carries 3D artwork.</returns>
    public static bool TryCreate(
        Annotation annotation,
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider,
        [NotNullWhen(true)] out Artwork3D? artwork)
    {
        // All three arguments are required, so a null one throws at once rather than yielding
        // false.
        if (annotation is null)
        {
            throw new ArgumentNullException(nameof(annotation));
        }

        if (scanner is null)
        {
            throw new ArgumentNullException(nameof(scanner));
        }

        if (filterProvider is null)
        {
            throw new ArgumentNullException(nameof(filterProvider));
        }

        // Only Artwork3D and RichMedia annotation types can carry artwork; every other type
        // returns false with a null out value.
        switch (annotation.Type)
        {
            case AnnotationType.Artwork3D:
                return TryCreateFromAnnotation3D(
                    annotation.AnnotationDictionary,
                    scanner,
                    filterProvider,
                    out artwork);
            case AnnotationType.RichMedia:
                return TryCreateFromRichMedia(
                    annotation.AnnotationDictionary,
                    scanner,
                    filterProvider,
                    out artwork);
            default:
                artwork = null;
                return false;
        }
    }

    /// <summary>
    /// Decodes the artwork data.
    /// </summary>
    /// <returns>The artwork's internal format, for example U3D.</returns>
    public ReadOnlyMemory<byte> GetData()
    {
        // Decodes through the stream's filters on every call. Nothing is cached here, so repeated
        // calls redo the work.
        return stream.Decode(filterProvider, scanner);
    }

    /// <summary>
    /// Decodes the <c>OnInstantiate</c> script.
    /// </summary>
    /// <returns>The script text, or an empty span when none is carried.</returns>
    public ReadOnlyMemory<byte> GetScript()
    {
        // When no script stream was found, the result is ReadOnlyMemory<byte>.Empty rather than an
        // exception.
        return script?.Decode(filterProvider, scanner) ?? ReadOnlyMemory<byte>.Empty;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // Produces the two enum names separated by a space, for example "Annotation3D U3D".
        return $"{Source} {Format}";
    }

    private static bool TryCreateFromAnnotation3D(
        DictionaryToken annotationDictionary,
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider,
        [NotNullWhen(true)] out Artwork3D? artwork)
    {
        // Set first so that every false return leaves the out value null.
        artwork = null;

        // Without a 3DD entry the annotation carries no artwork.
        if (!annotationDictionary.TryGet(Artwork3DNames.ThreeDD, out var rawArtwork))
        {
            return false;
        }

        IndirectReference? instanceReference = null;
        // Captured before resolving, because only the raw token shows whether 3DD was an indirect
        // reference; a direct stream gives null.
        var streamReference = (rawArtwork as IndirectReferenceToken)?.Data;
        var resolvedArtwork = Artwork3DParser.Resolve(rawArtwork, scanner);

        if (!(resolvedArtwork is StreamToken stream))
        {
            // The 3DD value may be a dictionary carrying the artwork
            // stream in its own /3DD entry.
            if (resolvedArtwork is not DictionaryToken instance ||
                !instance.TryGet(Artwork3DNames.ThreeDD, out var innerArtwork) ||
                Artwork3DParser.Resolve(innerArtwork, scanner) is not StreamToken innerStream)
            {
                return false;
            }

            // In the dictionary case the outer reference identifies the instance dictionary, so it
            // moves to InstanceKey, and StreamReference becomes the inner 3DD reference. Example:
            // 3DD is 12 0 R pointing at a dictionary whose 3DD is 13 0 R; InstanceKey becomes 12 0
            // and StreamReference becomes 13 0. If the outer 3DD was a direct dictionary,
            // InstanceKey stays null.
            instanceReference = streamReference;
            streamReference = (innerArtwork as IndirectReferenceToken)?.Data;
            stream = innerStream;
        }

        // From here, Subtype, DV, ColorSpace, VA, AN and OnInstantiate come from the artwork
        // stream's dictionary, while 3DV, 3DB, 3DA, 3DI and 3DU come from the annotation
        // dictionary.
        var dictionary = stream.StreamDictionary;

        // Kept verbatim as FormatName. ParseFormat maps only the exact names U3D and PRC, and
        // anything else becomes Unknown.
        var subtype = Artwork3DParser.GetName(dictionary, NameToken.Subtype, scanner);
        annotationDictionary.TryGet(Artwork3DNames.ThreeDV, out var annotationDefaultView);
        dictionary.TryGet(NameToken.Dv, out var streamDefaultView);
        dictionary.TryGet(NameToken.ColorSpace, out var colorSpace);

        // The view box stays null unless 3DB yields its numbers. They go into a stack buffer and
        // then become the rectangle's arguments in array order.
        PdfRectangle? viewBox = null;
        Span<double> box = stackalloc double[4];
        if (Artwork3DParser.TryGetNumbers(
            Artwork3DParser.GetArray(annotationDictionary, Artwork3DNames.ThreeDB, scanner),
            scanner,
            0,
            4,
            box))
        {
            viewBox = new PdfRectangle(box[0], box[1], box[2], box[3]);
        }

        // An absent 3DA gives Artwork3DActivation.Default, and an absent AN in the stream
        // dictionary gives Artwork3DAnimationStyle.None.
        var activation = Artwork3DParser.GetDictionary(annotationDictionary, Artwork3DNames.ThreeDA, scanner);
        var annotationAppearance = Artwork3DParser.GetDictionary(dictionary, NameToken.AN, scanner);

        // 3DI defaults to true when absent. The OnInstantiate entry is used only when it is a
        // stream; any other value leaves the script null.
        artwork = new Artwork3D(
            scanner,
            filterProvider,
            Artwork3DSource.Annotation3D,
            ParseFormat(subtype),
            subtype,
            null,
            stream,
            instanceReference,
            streamReference,
            Artwork3DParser.GetArray(dictionary, Artwork3DNames.VA, scanner),
            annotationDefaultView,
            streamDefaultView,
            activation is null ? Artwork3DActivation.Default : ParseActivation(activation, scanner),
            viewBox,
            Artwork3DParser.GetBoolean(annotationDictionary, Artwork3DNames.ThreeDI, scanner) ?? true,
            annotationAppearance is null
                ? Artwork3DAnimationStyle.None
                : ParseAnimationStyle(annotationAppearance, scanner),
            Artwork3DParser.GetDictionary(annotationDictionary, Artwork3DNames.ThreeDU, scanner),
            colorSpace,
            Artwork3DParser.Get(dictionary, Artwork3DNames.OnInstantiate, scanner) as StreamToken);
        return true;
    }

    private static bool TryCreateFromRichMedia(
        DictionaryToken annotationDictionary,
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider,
        [NotNullWhen(true)] out Artwork3D? artwork)
    {
        artwork = null;

        // Both RichMediaContent and its Configurations array are required; missing either means no
        // artwork.
        var content = Artwork3DParser.GetDictionary(annotationDictionary, Artwork3DNames.RichMediaContent, scanner);
        var configurations = content is null ? null : Artwork3DParser.GetArray(content, Artwork3DNames.Configurations, scanner);

        if (content is null || configurations is null)
        {
            return false;
        }

        // Pass 1 takes a configuration of Subtype 3D, pass 2 a
        // configuration without a Subtype.
        if (!TryFindRichMediaAsset(configurations, true, scanner, filterProvider, out var asset)
            && !TryFindRichMediaAsset(configurations, false, scanner, filterProvider, out asset))
        {
            return false;
        }

        // RichMediaSettings and its Activation and Deactivation dictionaries are all optional.
        // Each missing level turns the next lookups into nulls, which ParseRichMediaActivation and
        // the animation branch treat as defaults.
        var settings = Artwork3DParser.GetDictionary(annotationDictionary, Artwork3DNames.RichMediaSettings, scanner);
        var activation = settings is null ? null : Artwork3DParser.GetDictionary(settings, Artwork3DNames.Activation, scanner);
        var deactivation = settings is null ? null : Artwork3DParser.GetDictionary(settings, Artwork3DNames.Deactivation, scanner);

        // The activation View entry plays the role of a 3D annotation's 3DV and is resolved later
        // by ResolveDefaultView; rich media has no equivalent of the stream's DV.
        IToken? defaultView = null;
        activation?.TryGet(Artwork3DNames.View, out defaultView);
        var animation = activation is null ? null : Artwork3DParser.GetDictionary(activation, Artwork3DNames.RichMediaAnimation, scanner);

        // Rich media gets no view box, units, color space, script or instance key, and is always
        // treated as interactive. Its format comes from the asset search rather than a Subtype, so
        // FormatName is null.
        artwork = new Artwork3D(
            scanner,
            filterProvider,
            Artwork3DSource.RichMedia,
            asset.Format,
            null,
            asset.FileName,
            asset.Stream,
            null,
            asset.StreamReference,
            Artwork3DParser.GetArray(content, Artwork3DNames.Views, scanner),
            defaultView,
            null,
            ParseRichMediaActivation(activation, deactivation, scanner),
            null,
            true,
            animation is null ? Artwork3DAnimationStyle.None : ParseRichMediaAnimation(animation, scanner),
            null,
            null,
            null);
        return true;
    }

    /// <summary>
    /// Walks configurations and their instances in array order and returns the first instance whose
    /// embedded file stream has a recognised format. With explicit3D true, only configurations
    /// whose Subtype is exactly 3D count. With false, only those without a Subtype count, so
    /// configurations of any other subtype are never searched.
    /// </summary>
    private static bool TryFindRichMediaAsset(
        ArrayToken configurations,
        bool explicit3D,
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider,
        out RichMediaAsset asset)
    {
        asset = default;

        // Caps the scan at 10000 configurations, and likewise at 10000 instances below, which
        // bounds the work on very large arrays.
        var configurationLength = Math.Min(configurations.Length, 10000);
        for (var c = 0; c < configurationLength; c++)
        {
            // Entries that do not resolve to dictionaries are skipped rather than failing the
            // search.
            if (Artwork3DParser.Resolve(configurations.Data[c], scanner) is not DictionaryToken configuration)
            {
                continue;
            }

            var subtype = Artwork3DParser.GetName(configuration, NameToken.Subtype, scanner);

            if (explicit3D && subtype != "3D")
            {
                continue;
            }

            if (!explicit3D && subtype is not null)
            {
                continue;
            }

            if (Artwork3DParser.GetArray(configuration, Artwork3DNames.Instances, scanner) is not { } instances)
            {
                continue;
            }

            var instanceCount = Math.Min(instances.Length, 10000);
            for (var i = 0; i < instanceCount; i++)
            {
                if (Artwork3DParser.Resolve(instances.Data[i], scanner) is not DictionaryToken instance)
                {
                    continue;
                }

                // An instance needs an Asset dictionary whose EF dictionary holds the embedded
                // file streams; otherwise it is skipped.
                var instanceAsset = Artwork3DParser.GetDictionary(instance, Artwork3DNames.Asset, scanner);
                var embedded = instanceAsset is null ? null : Artwork3DParser.GetDictionary(instanceAsset, NameToken.Ef, scanner);

                if (instanceAsset is null || embedded is null)
                {
                    continue;
                }

                // Prefer the EF/F stream, falling back to EF/UF.
                if (!embedded.TryGet(NameToken.F, out var rawData)
                    || Artwork3DParser.Resolve(rawData, scanner) is not StreamToken)
                {
                    // Reached when F is missing or does not resolve to a stream; rawData is then
                    // replaced by whatever TryGet yields for UF. If UF is absent or not a stream,
                    // the check below skips the instance.
                    embedded.TryGet(NameToken.Uf, out rawData);
                }

                if (Artwork3DParser.Resolve(rawData, scanner) is not StreamToken assetStream)
                {
                    continue;
                }

                // The file name prefers UF over F, the reverse of the data lookup above. It feeds
                // only the format guess and the FileName property.
                var fileName = Artwork3DParser.GetText(instanceAsset, NameToken.Uf, scanner)
                               ?? Artwork3DParser.GetText(instanceAsset, NameToken.F, scanner);
                // The extension is tried first because it needs no decoding; the stream is decoded
                // to inspect its signature only when the extension gives Unknown.
                var format = FormatFromFileName(fileName);

                if (format == Artwork3DFormat.Unknown)
                {
                    format = FormatFromSignature(assetStream, scanner, filterProvider);
                }

                // An instance whose format cannot be recognised is not
                // usable as artwork.
                if (format == Artwork3DFormat.Unknown)
                {
                    // Moves on to the next instance, so a later instance with a known format can
                    // still be chosen.
                    continue;
                }

                // StreamReference is set only when the token that supplied the stream, F or UF,
                // was an indirect reference.
                asset = new RichMediaAsset(
                    assetStream,
                    (rawData as IndirectReferenceToken)?.Data,
                    fileName,
                    format);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Case-insensitive suffix test: "Model.U3D" gives U3D and "part.prc" gives Prc, while
    /// "model.u3d.zip" or a null name gives Unknown.
    /// </summary>
    private static Artwork3DFormat FormatFromFileName(string? fileName)
    {
        if (fileName is null)
        {
            return Artwork3DFormat.Unknown;
        }

        if (fileName.EndsWith(".u3d", StringComparison.OrdinalIgnoreCase))
        {
            return Artwork3DFormat.U3D;
        }

        if (fileName.EndsWith(".prc", StringComparison.OrdinalIgnoreCase))
        {
            return Artwork3DFormat.Prc;
        }

        return Artwork3DFormat.Unknown;
    }

    /// <summary>
    /// Decodes the whole stream just to read its first bytes, so each candidate instance reaching
    /// this point costs a full decode.
    /// </summary>
    private static Artwork3DFormat FormatFromSignature(
        StreamToken stream,
        IPdfTokenScanner scanner,
        ILookupFilterProvider filterProvider)
    {
        try
        {
            // Any exception thrown while decoding is caught below and turns into Unknown, so a
            // broken instance is skipped instead of ending the search.
            var data = stream.Decode(filterProvider, scanner).Span;

            // "U3D\0" — the U3D file signature.
            if (data.Length >= 4 && data[0] == (byte)'U' && data[1] == (byte)'3' && data[2] == (byte)'D'
                && data[3] == 0)
            {
                return Artwork3DFormat.U3D;
            }

            // "PRC" — the PRC file signature.
            if (data.Length >= 3 && data[0] == (byte)'P' && data[1] == (byte)'R' && data[2] == (byte)'C')
            {
                return Artwork3DFormat.Prc;
            }
        }
        catch
        {
            // Undecodable data is simply not usable as artwork.
        }

        return Artwork3DFormat.Unknown;
    }

    private static Artwork3DActivation ParseRichMediaActivation(
        DictionaryToken? activation,
        DictionaryToken? deactivation,
        IPdfTokenScanner scanner)
    {
        // Both modes default to Explicit; the states are those of the defaults.
        var mode = Artwork3DActivationMode.Explicit;
        // Rich media activation reads a Condition name from the Activation dictionary. PO and PV
        // select page open and page visible; any other name, or no dictionary at all, keeps
        // Explicit.
        switch (activation is null ? null : Artwork3DParser.GetName(activation, Artwork3DNames.Condition, scanner))
        {
            case "PO":
                mode = Artwork3DActivationMode.PageOpen;
                break;
            case "PV":
                mode = Artwork3DActivationMode.PageVisible;
                break;
        }

        // In a 3D annotation the default deactivation is PageInvisible, but for rich media it is
        // Explicit, and only PC or PI change it.
        var deactivationMode = Artwork3DDeactivationMode.Explicit;
        switch (deactivation is null ? null : Artwork3DParser.GetName(deactivation, Artwork3DNames.Condition, scanner))
        {
            case "PC":
                deactivationMode = Artwork3DDeactivationMode.PageClose;
                break;
            case "PI":
                deactivationMode = Artwork3DDeactivationMode.PageInvisible;
                break;
        }

        // Without a Presentation dictionary the toolbar is shown, the navigation pane and
        // transparency are off, the style is Embedded and there is no window. Inside the
        // dictionary, each absent boolean takes the same default.
        var presentation = activation is null ? null : Artwork3DParser.GetDictionary(activation, Artwork3DNames.Presentation, scanner);
        // Rich media carries no instantiation state entries, so the Live and Uninstantiated states
        // are taken from the 3D defaults.
        var defaults = Artwork3DActivation.Default;

        return new Artwork3DActivation(
            mode,
            defaults.ActivationState,
            deactivationMode,
            defaults.DeactivationState,
            presentation is null ? true : Artwork3DParser.GetBoolean(presentation, Artwork3DNames.Toolbar, scanner) ?? true,
            presentation is not null && (Artwork3DParser.GetBoolean(presentation, Artwork3DNames.NavigationPane, scanner) ?? false),
            ParseStyle(presentation is null ? null : Artwork3DParser.GetName(presentation, NameToken.Style, scanner)),
            presentation is null ? null : Artwork3DParser.GetDictionary(presentation, Artwork3DNames.Window, scanner),
            presentation is not null && (Artwork3DParser.GetBoolean(presentation, Artwork3DNames.Transparent, scanner) ?? false));
    }

    /// <summary>
    /// Builds the animation from the rich media Animation dictionary: Subtype picks Linear or
    /// Oscillating (anything else gives None), and Speed defaults to 1.
    /// </summary>
    private static Artwork3DAnimationStyle ParseRichMediaAnimation(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        var type = Artwork3DParser.GetName(dictionary, NameToken.Subtype, scanner) switch
        {
            "Linear" => Artwork3DAnimationType.Linear,
            "Oscillating" => Artwork3DAnimationType.Oscillating,
            _ => Artwork3DAnimationType.None,
        };

        // PlayCount defaults to -1 here, not to the 0 used for a 3D annotation's PC.
        var playCount = Artwork3DParser.GetNumber(dictionary, Artwork3DNames.RichMediaPlayCount, scanner) ?? -1d;
        // NaN and values beyond the int range, including infinities, reset to -1 so the cast below
        // stays in range. Values inside the range are truncated toward zero, so 2.9 becomes 2 and
        // -0.5 becomes 0.
        if (double.IsNaN(playCount) || playCount > int.MaxValue || playCount < int.MinValue)
        {
            playCount = -1d;
        }

        return new Artwork3DAnimationStyle(
            type,
            (int)playCount,
            Artwork3DParser.GetNumber(dictionary, Artwork3DNames.RichMediaSpeed, scanner) ?? 1d);
    }

    /// <summary>
    /// Case-sensitive exact match, so "u3d" or a null Subtype gives Unknown.
    /// </summary>
    private static Artwork3DFormat ParseFormat(string? subtype)
    {
        switch (subtype)
        {
            case "U3D":
                return Artwork3DFormat.U3D;
            case "PRC":
                return Artwork3DFormat.Prc;
            default:
                return Artwork3DFormat.Unknown;
        }
    }

    /// <summary>
    /// Reads the 3DA dictionary of a 3D annotation. Every setting starts from
    /// Artwork3DActivation.Default and is overridden only by entries that are present and
    /// recognised.
    /// </summary>
    private static Artwork3DActivation ParseActivation(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        var defaults = Artwork3DActivation.Default;

        var mode = defaults.Mode;
        // For A, PO and PV change the mode; any other name, including XA, keeps the default
        // Explicit.
        switch (Artwork3DParser.GetName(dictionary, NameToken.A, scanner))
        {
            case "PO":
                mode = Artwork3DActivationMode.PageOpen;
                break;
            case "PV":
                mode = Artwork3DActivationMode.PageVisible;
                break;
        }

        var deactivationMode = defaults.DeactivationMode;
        // For D, PC and XD are recognised; PI or any other name keeps the default PageInvisible.
        switch (Artwork3DParser.GetName(dictionary, NameToken.D, scanner))
        {
            case "PC":
                deactivationMode = Artwork3DDeactivationMode.PageClose;
                break;
            case "XD":
                deactivationMode = Artwork3DDeactivationMode.Explicit;
                break;
        }

        return new Artwork3DActivation(
            mode,
            ParseInstanceState(Artwork3DParser.GetName(dictionary, NameToken.Ais, scanner), defaults.ActivationState, false),
            deactivationMode,
            ParseInstanceState(Artwork3DParser.GetName(dictionary, Artwork3DNames.DIS, scanner), defaults.DeactivationState, true),
            Artwork3DParser.GetBoolean(dictionary, Artwork3DNames.TB, scanner) ?? defaults.ShowToolbar,
            Artwork3DParser.GetBoolean(dictionary, Artwork3DNames.NP, scanner) ?? defaults.ShowNavigationPanel,
            ParseStyle(Artwork3DParser.GetName(dictionary, NameToken.Style, scanner)),
            Artwork3DParser.GetDictionary(dictionary, Artwork3DNames.Window, scanner),
            Artwork3DParser.GetBoolean(dictionary, Artwork3DNames.Transparent, scanner) ?? defaults.Transparent);
    }

    private static Artwork3DInstanceState ParseInstanceState(string? name, Artwork3DInstanceState fallback, bool allowUninstantiated)
    {
        switch (name)
        {
            case "I":
                return Artwork3DInstanceState.Instantiated;
            case "L":
                return Artwork3DInstanceState.Live;
            case "U":
                if (allowUninstantiated)
                {
                    return Artwork3DInstanceState.Uninstantiated;
                }

                break;
        }

        return fallback;
    }

    /// <summary>
    /// Only the exact name Windowed selects windowed presentation; null or any other name,
    /// including a differently cased one, gives Embedded.
    /// </summary>
    private static Artwork3DPresentationStyle ParseStyle(string? name)
    {
        return name == "Windowed"
            ? Artwork3DPresentationStyle.Windowed
            : Artwork3DPresentationStyle.Embedded;
    }

    /// <summary>
    /// Reads the AN dictionary of the 3D stream: Subtype picks the type, PC gives the play count
    /// (default 0) and TM the time multiplier (default 1).
    /// </summary>
    private static Artwork3DAnimationStyle ParseAnimationStyle(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        Artwork3DAnimationType type;
        switch (Artwork3DParser.GetName(dictionary, NameToken.Subtype, scanner))
        {
            case "Linear":
                type = Artwork3DAnimationType.Linear;
                break;
            case "Oscillating":
                type = Artwork3DAnimationType.Oscillating;
                break;
            default:
                type = Artwork3DAnimationType.None;
                break;
        }

        var playCount = Artwork3DParser.GetNumber(dictionary, Artwork3DNames.PC, scanner) ?? 0d;

        // Same guard as the rich media path, but resetting to 0: NaN or an out-of-range count
        // becomes 0 before the truncating cast.
        if (double.IsNaN(playCount) || playCount > int.MaxValue || playCount < int.MinValue)
        {
            playCount = 0d;
        }

        return new Artwork3DAnimationStyle(
            type,
            (int)playCount,
            Artwork3DParser.GetNumber(dictionary, NameToken.Tm, scanner) ?? 1d);
    }

    /// <summary>
    /// Lookup order is the annotation-side default (3DV, or the rich media View entry), then the
    /// stream's DV, then the first parsed view, then null.
    /// </summary>
    private Artwork3DView? ResolveDefaultView()
    {
        var reference = ResolveViewReference(annotationDefaultView, true, out var resolved);

        // Falls through when the annotation entry names D and also when it is absent or
        // unresolvable, so an unmatched 3DV still lets DV decide.
        if (reference is not ViewReference.Found)
        {
            // allowStreamDefault is false here, so a DV of D is treated as an unknown name and
            // yields NotFound rather than deferring again.
            reference = ResolveViewReference(streamDefaultView, false, out resolved);
        }

        if (reference == ViewReference.Found)
        {
            return resolved;
        }

        // With no usable reference the first view wins; an empty or missing view array gives null.
        var viewList = Views;
        return viewList.Count > 0 ? viewList[0] : null;
    }

    /// <summary>
    /// Turns one raw view token into a view. Views is read before the switch, so resolving a
    /// reference parses the view array even when the token turns out to be a dictionary or null.
    /// </summary>
    private ViewReference ResolveViewReference(IToken? raw, bool allowStreamDefault, out Artwork3DView? view)
    {
        view = null;

        var viewList = Views;
        var resolvedToken = Artwork3DParser.Resolve(raw, scanner);

        switch (resolvedToken)
        {
            // An inline or referenced view dictionary is parsed on its own and need not appear in
            // Views. A dictionary that fails to parse reaches the plain DictionaryToken case below
            // and gives NotFound.
            case DictionaryToken dictionary when Artwork3DParser.TryParseView(dictionary, scanner, out view):
                return ViewReference.Found;

            // A whole-number index into Views: with three views, 2 picks the third, while 3, -1 or
            // 1.5 give NotFound.
            case NumericToken number when !number.HasDecimalPlaces && number.Data >= 0 && number.Data < viewList.Count:
                view = viewList[(int)number.Data];
                return ViewReference.Found;

            // F and L pick the first and last view respectively, and both need at least one view.
            case NameToken name when name.Data == "F" && viewList.Count > 0:
                view = viewList[0];
                return ViewReference.Found;

            case NameToken name when name.Data == "L" && viewList.Count > 0:
                view = viewList[viewList.Count - 1];
                return ViewReference.Found;

            // D means defer to the stream's DV, and it is honoured only for the annotation-side
            // token.
            case NameToken name when name.Data == "D" && allowStreamDefault:
                return ViewReference.UseStreamDefault;

            case DictionaryToken:
            case NumericToken:
            case NameToken:
                return ViewReference.NotFound;

            case null:
                return ViewReference.NotFound;

            default:
            {
                // Any other token type is compared as text against every view's internal name
                // first, and only then against external names. An internal-name match on a later
                // view therefore beats an external-name match on an earlier one. A null text or no
                // match gives NotFound.
                var identity = Artwork3DParser.AsText(resolvedToken);

                if (identity is not null)
                {
                    for (var i = 0; i < viewList.Count; i++)
                    {
                        if (viewList[i].InternalName == identity)
                        {
                            view = viewList[i];
                            return ViewReference.Found;
                        }
                    }

                    for (var i = 0; i < viewList.Count; i++)
                    {
                        if (viewList[i].ExternalName == identity)
                        {
                            view = viewList[i];
                            return ViewReference.Found;
                        }
                    }
                }

                return ViewReference.NotFound;
            }
        }
    }

    /// <summary>
    /// Outcome of ResolveViewReference. ResolveDefaultView treats UseStreamDefault the same as
    /// NotFound: both move on to the DV lookup.
    /// </summary>
    private enum ViewReference
    {
        NotFound,
        Found,
        UseStreamDefault,
    }

    /// <summary>
    /// Result of TryFindRichMediaAsset: the chosen embedded stream, its indirect reference if any,
    /// the file name found on the asset, and the already recognised format, which is never Unknown
    /// when returned with true.
    /// </summary>
    private readonly struct RichMediaAsset
    {
        public StreamToken Stream { get; }

        public IndirectReference? StreamReference { get; }

        public string? FileName { get; }

        public Artwork3DFormat Format { get; }

        public RichMediaAsset(
            StreamToken stream,
            IndirectReference? streamReference,
            string? fileName,
            Artwork3DFormat format)
        {
            Stream = stream;
            StreamReference = streamReference;
            FileName = fileName;
            Format = format;
        }
    }
}
