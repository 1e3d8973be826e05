namespace UglyToad.PdfPig.Graphics.Colors
{
    /// <summary>
    /// A color in the RGB color space, each component from 0 to 1.
    /// </summary>
    public sealed class RGBColor
    {
        /// <summary>
        /// White.
        /// </summary>
        public static RGBColor White { get; } = new RGBColor(1, 1, 1);

        /// <summary>
        /// The red component.
        /// </summary>
        public double R { get; }

        /// <summary>
        /// The green component.
        /// </summary>
        public double G { get; }

        /// <summary>
        /// The blue component.
        /// </summary>
        public double B { get; }

        /// <summary>
        /// Create a new <see cref="RGBColor"/>.
        /// </summary>
        public RGBColor(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
