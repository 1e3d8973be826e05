/*
 * Turns 3D view dictionaries into Artwork3DView objects and the projection, background,
 * render-mode, lighting, cross-section and node objects inside them. Every lookup goes through
 * Resolve, which follows indirect references. The typed getters build on Get and return null when
 * a value is missing or has the wrong type, so bad entries become nulls, empty lists or defaults
 * rather than exceptions. ParseViews calls TryParseView, which calls ParseView. ParseView then
 * runs the sub-parsers for one view dictionary. MaxViews and MaxNodes cap how many array entries
 * are read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork;

internal static partial class Artwork3DParser
{
    /// <summary>
    /// Upper bound on the entries read from a views array; entries past it are ignored, which
    /// limits the allocation for an oversized array.
    /// </summary>
    internal const int MaxViews = 10_000;
    /// <summary>
    /// Shared cap for cross-section, node and measurement-dictionary arrays, not only nodes.
    /// </summary>
    internal const int MaxNodes = 100_000;
    /// <summary>
    /// Maximum number of references Resolve follows; a longer chain, or a cycle such as A pointing
    /// to B pointing to A, ends with null.
    /// </summary>
    private const int MaxReferenceHops = 32;

    /// <summary>
    /// Follows a chain of indirect references to the object at its end. For example, reference A
    /// pointing to reference B pointing to a dictionary returns that dictionary after two hops. A
    /// token that is not a reference is returned as it is.
    /// </summary>
    internal static IToken? Resolve(IToken? token, IPdfTokenScanner scanner)
    {
        // Any exception from fetching an object makes the whole result null instead of reaching
        // the caller.
        try
        {
            for (var hop = 0; hop < MaxReferenceHops; hop++)
            {
                if (token is not IndirectReferenceToken reference)
                {
                    break;
                }

                // If the scanner yields no object, token becomes null, the next iteration breaks
                // and the method returns null.
                token = scanner.Get(reference.Data)?.Data;
            }
        }
        catch
        {
            return null;
        }

        // A reference still left after the hop limit and an explicit PDF null both become C# null,
        // so callers only have to check for null.
        return token is IndirectReferenceToken or NullToken ? null : token;
    }

    internal static IToken? Get(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        // A missing key and a value that cannot be resolved both give null.
        return dictionary.TryGet(key, out var token) ? Resolve(token, scanner) : null;
    }

    internal static DictionaryToken? GetDictionary(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return Get(dictionary, key, scanner) as DictionaryToken;
    }

    internal static ArrayToken? GetArray(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return Get(dictionary, key, scanner) as ArrayToken;
    }

    /// <summary>
    /// Type-checked getter: a value of another type, such as a name where a number is expected,
    /// gives null rather than an error.
    /// </summary>
    internal static double? GetNumber(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return Get(dictionary, key, scanner) is NumericToken numeric ? numeric.Data : null;
    }

    internal static bool? GetBoolean(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return Get(dictionary, key, scanner) is BooleanToken boolean ? boolean.Data : null;
    }

    internal static string? GetName(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return (Get(dictionary, key, scanner) as NameToken)?.Data;
    }

    internal static string? GetText(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        return AsText(Get(dictionary, key, scanner));
    }

    /// <summary>
    /// Literal and hex strings both count as text, and any other token, names included, gives null.
    /// This method does not resolve references itself, so callers pass resolved tokens.
    /// </summary>
    internal static string? AsText(IToken? token)
    {
        return token switch
        {
            StringToken text => text.Data,
            HexToken hex => hex.Data,
            _ => null
        };
    }

    /// <summary>
    /// The array length must equal offset + count exactly; with offset 0 and count 12, an array of
    /// 11 or 13 elements fails. On failure, destination may be partly written, and callers discard
    /// it.
    /// </summary>
    internal static bool TryGetNumbers(ArrayToken? array, IPdfTokenScanner scanner, int offset, int count, Span<double> destination)
    {
        if (array is null || array.Length != offset + count)
        {
            return false;
        }

        for (var i = 0; i < count; i++)
        {
            // Each element is resolved on its own, so array elements may themselves be indirect
            // references.
            if (Resolve(array.Data[offset + i], scanner) is not NumericToken numeric)
            {
                return false;
            }

            destination[i] = numeric.Data;
        }

        return true;
    }

    internal static Artwork3DMatrix? GetMatrix(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
    {
        // The twelve components live on the stack and are passed in array order to the matrix
        // constructor; anything other than exactly twelve numbers gives a null matrix.
        Span<double> components = stackalloc double[12];
        var array = GetArray(dictionary, key, scanner);
        return TryGetNumbers(array, scanner, 0, 12, components)
            ? new Artwork3DMatrix(
                components[0], components[1], components[2], components[3], components[4], components[5],
                components[6], components[7], components[8], components[9], components[10], components[11])
            : null;
    }

    /// <summary>
    /// Only a value that resolves to a dictionary counts as a view, and view is non-null exactly
    /// when this returns true.
    /// </summary>
    internal static bool TryParseView(IToken? token, IPdfTokenScanner scanner,
        [NotNullWhen(true)] out Artwork3DView? view)
    {
        if (Resolve(token, scanner) is DictionaryToken dictionary)
        {
            view = ParseView(dictionary, scanner);
            return true;
        }

        view = null;
        return false;
    }

    /// <summary>
    /// Fills the result array compactly, skipping entries that are not dictionaries, then trims it.
    /// For example, five entries with two non-dictionaries give count 3, and the array is resized
    /// to 3.
    /// </summary>
    internal static Artwork3DView[] ParseViews(ArrayToken? array, IPdfTokenScanner scanner)
    {
        if (array is null || array.Length == 0)
        {
            return Array.Empty<Artwork3DView>();
        }

        var limit = Math.Min(array.Length, MaxViews);
        var views = new Artwork3DView[limit];
        var count = 0;
        for (var i = 0; i < limit; i++)
        {
            if (TryParseView(array.Data[i], scanner, out var view))
            {
                views[count++] = view;
            }
        }

        // The resize only happens when something was skipped, so an array of all-valid entries is
        // returned as it was allocated.
        if (count != limit)
        {
            Array.Resize(ref views, count);
        }

        return views;
    }

    private static Artwork3DView ParseView(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        // The internal name falls back to this external name when /IN is absent. /MS maps "M" and
        // "U3D" and treats anything else as None. /NR is true only for an explicit boolean true,
        // and /O is kept only when it resolves to a stream.
        var externalName = GetText(dictionary, Artwork3DNames.XN, scanner);
        return new Artwork3DView(
            dictionary,
            externalName,
            GetText(dictionary, Artwork3DNames.IN, scanner) ?? externalName,
            GetName(dictionary, Artwork3DNames.MS, scanner) switch
            {
                "M" => Artwork3DMatrixSource.Matrix,
                "U3D" => Artwork3DMatrixSource.U3DPath,
                _ => Artwork3DMatrixSource.None
            },
            GetMatrix(dictionary, Artwork3DNames.C2W, scanner),
            ParseU3DPath(Get(dictionary, Artwork3DNames.U3DPath, scanner), scanner),
            GetNumber(dictionary, NameToken.Co, scanner),
            GetDictionary(dictionary, NameToken.P, scanner) is { } projection
                ? ParseProjection(projection, scanner)
                : null,
            GetDictionary(dictionary, NameToken.Bg, scanner) is { } background
                ? ParseBackground(background, scanner)
                : null,
            ParseRenderMode(GetDictionary(dictionary, Artwork3DNames.RM, scanner), scanner),
            GetDictionary(dictionary, Artwork3DNames.LS, scanner) is { } lighting
                ? ParseLightingScheme(lighting, scanner)
                : null,
            ParseCrossSections(GetArray(dictionary, NameToken.Sa, scanner), scanner),
            ParseNodes(GetArray(dictionary, Artwork3DNames.NA, scanner), scanner),
            GetBoolean(dictionary, Artwork3DNames.NR, scanner) == true,
            Get(dictionary, NameToken.O, scanner) as StreamToken,
            ParseDictionaries(GetArray(dictionary, Artwork3DNames.MA, scanner), scanner));
    }

    /// <summary>
    /// A single string becomes a one-element list. An array keeps only its text elements, in order,
    /// and drops the rest. Any other value gives an empty list. The single-string case sees a token
    /// that Get has already resolved.
    /// </summary>
    private static IReadOnlyList<string> ParseU3DPath(IToken? token, IPdfTokenScanner scanner)
    {
        if (AsText(token) is { } single)
        {
            return new[] { single };
        }

        if (token is not ArrayToken array || array.Length == 0)
        {
            return Array.Empty<string>();
        }

        var values = new List<string>(array.Length);
        for (var i = 0; i < array.Length; i++)
        {
            if (AsText(Resolve(array.Data[i], scanner)) is { } value)
            {
                values.Add(value);
            }
        }

        return values;
    }

    private static Artwork3DProjection ParseProjection(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        // Only the subtype "O" selects orthographic, so a missing or unknown subtype means
        // perspective. In the same way, only "XNF" selects explicit clipping planes.
        var type = GetName(dictionary, NameToken.Subtype, scanner) == "O"
            ? Artwork3DProjectionType.Orthographic
            : Artwork3DProjectionType.Perspective;
        var clipping = GetName(dictionary, NameToken.Cs, scanner) == "XNF"
            ? Artwork3DClippingStyle.ExplicitNearFar
            : Artwork3DClippingStyle.AutomaticNearFar;
        // A numeric /PS gives Value scaling with that number. A name is parsed without Absolute
        // and falls back to Width. A missing value or one of another type keeps Width with no
        // value.
        var scaling = Artwork3DScaling.Width;
        double? scalingValue = null;
        var scalingToken = Get(dictionary, NameToken.Ps, scanner);
        if (scalingToken is NumericToken scalingNumber)
        {
            scaling = Artwork3DScaling.Value;
            scalingValue = scalingNumber.Data;
        }
        else if (scalingToken is NameToken scalingName)
        {
            scaling = ParseScaling(scalingName.Data, Artwork3DScaling.Width, allowAbsolute: false);
        }

        // /OS defaults to 1 when it is missing or not a number. /OB accepts Absolute and also
        // falls back to it.
        return new Artwork3DProjection(
            type,
            clipping,
            GetNumber(dictionary, NameToken.F, scanner),
            GetNumber(dictionary, NameToken.N, scanner),
            GetNumber(dictionary, Artwork3DNames.FOV, scanner),
            scaling,
            scalingValue,
            GetNumber(dictionary, NameToken.Os, scanner) ?? 1,
            ParseScaling(GetName(dictionary, Artwork3DNames.OB, scanner), Artwork3DScaling.Absolute, allowAbsolute: true));
    }

    /// <summary>
    /// "Absolute" is matched only when allowAbsolute is set; otherwise it falls through to the
    /// fallback. For the perspective /PS name, "Absolute" therefore becomes Width. Matching is
    /// case-sensitive.
    /// </summary>
    private static Artwork3DScaling ParseScaling(string? name, Artwork3DScaling fallback, bool allowAbsolute)
    {
        return name switch
        {
            "W" => Artwork3DScaling.Width,
            "H" => Artwork3DScaling.Height,
            "Min" => Artwork3DScaling.Min,
            "Max" => Artwork3DScaling.Max,
            "Absolute" when allowAbsolute => Artwork3DScaling.Absolute,
            _ => fallback
        };
    }

    private static Artwork3DBackground ParseBackground(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        // /CS is read raw, without resolving references, and the TryGet result is ignored, so
        // colorSpace is null when the key is absent. A missing or unreadable color becomes white,
        // and /EA is true only for an explicit true.
        dictionary.TryGet(NameToken.Cs, out var colorSpace);
        return new Artwork3DBackground(
            GetColor(Get(dictionary, NameToken.C, scanner), scanner, allow4: false) ?? RGBColor.White,
            GetBoolean(dictionary, Artwork3DNames.EA, scanner) == true,
            colorSpace);
    }

    /// <summary>
    /// Returns null when there is no dictionary; node parsing reuses this method. The raw subtype
    /// name is kept next to the enum, so a style that maps to Unknown can still be identified.
    /// </summary>
    internal static Artwork3DRenderMode? ParseRenderMode(DictionaryToken? dictionary, IPdfTokenScanner scanner)
    {
        if (dictionary is null)
        {
            return null;
        }

        var name = GetName(dictionary, NameToken.Subtype, scanner);
        // The face-color token is fetched once and used twice: once for the color and once for the
        // check that it is the name BG.
        var faceColor = Get(dictionary, Artwork3DNames.FC, scanner);
        return new Artwork3DRenderMode(
            ParseRenderModeType(name),
            name,
            GetColor(Get(dictionary, Artwork3DNames.AC, scanner), scanner, allow4: true),
            GetColor(faceColor, scanner, allow4: true),
            faceColor is NameToken { Data: "BG" },
            GetNumber(dictionary, NameToken.O, scanner),
            GetNumber(dictionary, Artwork3DNames.CV, scanner));
    }

    /// <summary>
    /// Names are matched case-sensitively, and a missing or unrecognized name gives Unknown.
    /// </summary>
    private static Artwork3DRenderModeType ParseRenderModeType(string? name)
    {
        return name switch
        {
            "Solid" => Artwork3DRenderModeType.Solid,
            "SolidWireframe" => Artwork3DRenderModeType.SolidWireframe,
            "Transparent" => Artwork3DRenderModeType.Transparent,
            "TransparentWireframe" => Artwork3DRenderModeType.TransparentWireframe,
            "BoundingBox" => Artwork3DRenderModeType.BoundingBox,
            "TransparentBoundingBox" => Artwork3DRenderModeType.TransparentBoundingBox,
            "TransparentBoundingBoxOutline" => Artwork3DRenderModeType.TransparentBoundingBoxOutline,
            "Wireframe" => Artwork3DRenderModeType.Wireframe,
            "ShadedWireframe" => Artwork3DRenderModeType.ShadedWireframe,
            "HiddenWireframe" => Artwork3DRenderModeType.HiddenWireframe,
            "Vertices" => Artwork3DRenderModeType.Vertices,
            "ShadedVertices" => Artwork3DRenderModeType.ShadedVertices,
            "Illustration" => Artwork3DRenderModeType.Illustration,
            "SolidOutline" => Artwork3DRenderModeType.SolidOutline,
            "ShadedIllustration" => Artwork3DRenderModeType.ShadedIllustration,
            _ => Artwork3DRenderModeType.Unknown
        };
    }

    private static Artwork3DLightingScheme ParseLightingScheme(DictionaryToken dictionary, IPdfTokenScanner scanner)
    {
        // The raw name is passed along with the mapped style, so subtypes mapped to Unknown keep
        // their text.
        var name = GetName(dictionary, NameToken.Subtype, scanner);
        var type = name switch
        {
            "Artwork" => Artwork3DLightingStyle.Artwork,
            "None" => Artwork3DLightingStyle.None,
            "White" => Artwork3DLightingStyle.White,
            "Day" => Artwork3DLightingStyle.Day,
            "Night" => Artwork3DLightingStyle.Night,
            "Hard" => Artwork3DLightingStyle.Hard,
            "Primary" => Artwork3DLightingStyle.Primary,
            "Blue" => Artwork3DLightingStyle.Blue,
            "Red" => Artwork3DLightingStyle.Red,
            "Cube" => Artwork3DLightingStyle.Cube,
            "CAD" => Artwork3DLightingStyle.CAD,
            "Headlamp" => Artwork3DLightingStyle.Headlamp,
            _ => Artwork3DLightingStyle.Unknown
        };
        return new Artwork3DLightingScheme(type, name);
    }

    private static IReadOnlyList<Artwork3DCrossSection> ParseCrossSections(ArrayToken? array,
        IPdfTokenScanner scanner)
    {
        if (array is null || array.Length == 0)
        {
            return Array.Empty<Artwork3DCrossSection>();
        }

        // Entries that do not resolve to dictionaries are skipped, so the list can be shorter than
        // the limit.
        var limit = Math.Min(array.Length, MaxNodes);
        var sections = new List<Artwork3DCrossSection>(limit);
        for (var i = 0; i < limit; i++)
        {
            if (Resolve(array.Data[i], scanner) is not DictionaryToken section)
            {
                continue;
            }

            // The buffer is allocated first and replaced with null when /C is not exactly three
            // numbers, so a section carries either a full center or none.
            double[]? center = new double[3];
            if (!TryGetNumbers(GetArray(section, NameToken.C, scanner), scanner, 0, 3, center))
            {
                center = null;
            }

            // /O must have exactly three elements, but each element can separately be null when it
            // is not numeric. An orientation with an explicit PDF null in one slot keeps that slot
            // as null while keeping the other two.
            double?[]? orientation = null;
            var orientationArray = GetArray(section, NameToken.O, scanner);
            if (orientationArray is not null && orientationArray.Length == 3)
            {
                orientation = new double?[3];
                for (var j = 0; j < 3; j++)
                {
                    orientation[j] = Resolve(orientationArray.Data[j], scanner) is NumericToken value ? value.Data : null;
                }
            }

            sections.Add(new Artwork3DCrossSection(
                section,
                center,
                orientation,
                GetNumber(section, Artwork3DNames.PO, scanner),
                GetColor(Get(section, Artwork3DNames.PC, scanner), scanner, allow4: true),
                GetBoolean(section, Artwork3DNames.IV, scanner),
                GetColor(Get(section, NameToken.Ic, scanner), scanner, allow4: true),
                GetBoolean(section, NameToken.St, scanner),
                GetBoolean(section, Artwork3DNames.SC, scanner)));
        }

        return sections;
    }

    /// <summary>
    /// Node dictionaries without a text /N name are skipped, like non-dictionary entries, and the
    /// array is trimmed afterwards.
    /// </summary>
    private static IReadOnlyList<Artwork3DNode> ParseNodes(ArrayToken? array, IPdfTokenScanner scanner)
    {
        if (array is null || array.Length == 0)
        {
            return Array.Empty<Artwork3DNode>();
        }

        var limit = Math.Min(array.Length, MaxNodes);
        var nodes = new Artwork3DNode[limit];
        var count = 0;
        for (var i = 0; i < limit; i++)
        {
            if (Resolve(array.Data[i], scanner) is not DictionaryToken node)
            {
                continue;
            }

            var name = GetText(node, NameToken.N, scanner);
            if (name is null)
            {
                continue;
            }

            // The instance value is taken raw without resolving references, and it stays null when
            // the key is absent.
            node.TryGet(Artwork3DNames.Instance, out var instance);
            nodes[count++] = new Artwork3DNode(
                name,
                GetNumber(node, NameToken.O, scanner),
                GetBoolean(node, NameToken.V, scanner),
                GetMatrix(node, NameToken.M, scanner),
                ParseRenderMode(GetDictionary(node, Artwork3DNames.RM, scanner), scanner),
                instance,
                GetText(node, Artwork3DNames.Data, scanner));
        }

        // The array is trimmed only when some entries were skipped.
        if (count != limit)
        {
            Array.Resize(ref nodes, count);
        }

        return nodes;
    }

    /// <summary>
    /// Keeps the entries that resolve to dictionaries, in their original order, and drops all
    /// others.
    /// </summary>
    private static IReadOnlyList<DictionaryToken> ParseDictionaries(ArrayToken? array, IPdfTokenScanner scanner)
    {
        if (array is null || array.Length == 0)
        {
            return Array.Empty<DictionaryToken>();
        }

        var limit = Math.Min(array.Length, MaxNodes);
        var dictionaries = new List<DictionaryToken>(limit);
        for (var i = 0; i < limit; i++)
        {
            if (Resolve(array.Data[i], scanner) is DictionaryToken dictionary)
            {
                dictionaries.Add(dictionary);
            }
        }

        return dictionaries;
    }
}
