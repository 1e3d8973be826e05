namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// A rectangle in PDF coordinates.
    /// </summary>
    public readonly struct PdfRectangle
    {
        /// <summary>
        /// The x coordinate of the left edge.
        /// </summary>
        public double Left { get; }

        /// <summary>
        /// The y coordinate of the bottom edge.
        /// </summary>
        public double Bottom { get; }

        /// <summary>
        /// The x coordinate of the right edge.
        /// </summary>
        public double Right { get; }

        /// <summary>
        /// The y coordinate of the top edge.
        /// </summary>
        public double Top { get; }

        /// <summary>
        /// Create a new <see cref="PdfRectangle"/> from its edges.
        /// </summary>
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = left;
            Bottom = bottom;
            Right = right;
            Top = top;
        }
    }
}
