namespace UglyToad.PdfPig.Artwork
{
    /// <summary>
    /// Represents a lighting scheme for 3D. 
    /// </summary>
    public sealed class Artwork3DLightingScheme
    {
        /// <summary>
        /// Reprents a scheme used for artwork techniques. Either as a known <see cref="Artwork3DLightingStyle"/> or a name.
        /// </summary>
        public Artwork3DLightingStyle Style { get; }

        /// <summary>
        /// Represents a custom lighting scheme.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Either argument may be meaningful. When a custom name is present it takes precedence
        /// over the style in ToString.
        /// </summary>
        internal Artwork3DLightingScheme(Artwork3DLightingStyle style, string name)
        {
            Style = style;
            Name = name;
        }

        /// <summary>
        /// Returns the <see cref="Name"/> if set otherwise the string representation of the <see cref="Style"/>.
        /// </summary>
        public override string ToString()
        {
            // A null Name falls back to the enum's member name, so a scheme with only a known
            // style still prints something readable.
            return Name ?? Style.ToString();
        }
    }
}
