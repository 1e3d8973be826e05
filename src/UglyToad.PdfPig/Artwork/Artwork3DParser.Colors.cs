using System;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork;

internal static partial class Artwork3DParser
{
    /// <summary>
    /// An array of three numbers is an RGB color; with allow4, so is an array of a color space name
    /// and three numbers, as /AC, /FC, /PC and /IC hold them. Anything else gives null.
    /// </summary>
    internal static RGBColor? GetColor(IToken? token, IPdfTokenScanner scanner, bool allow4)
    {
        var array = Resolve(token, scanner) as ArrayToken;
        Span<double> components = stackalloc double[3];
        if (TryGetNumbers(array, scanner, 0, 3, components)
            || (allow4 && TryGetNumbers(array, scanner, 1, 3, components) && Resolve(array!.Data[0], scanner) is NameToken))
        {
            return new RGBColor(components[0], components[1], components[2]);
        }

        return null;
    }
}
