using System.Collections.Generic;

namespace UglyToad.PdfPig.Artwork;

/// <summary>
/// A 3D transformation matrix: the twelve numbers of a /C2W or /M entry, in the order given, the
/// first nine the 3 by 3 rotation and scaling and the last three the translation.
/// </summary>
public sealed class Artwork3DMatrix
{
    /// <summary>
    /// The twelve numbers, in the order given.
    /// </summary>
    public IReadOnlyList<double> Values { get; }

    internal Artwork3DMatrix(double a, double b, double c, double d, double e, double f, double g, double h, double i,
        double tx, double ty, double tz)
    {
        Values = new[] { a, b, c, d, e, f, g, h, i, tx, ty, tz };
    }
}
