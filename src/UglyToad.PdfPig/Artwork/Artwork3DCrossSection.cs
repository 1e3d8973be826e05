using System.Collections.Generic;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork
{
    /// <summary>
    /// A cross sectional clipping of the whole 3D model.
    /// </summary>
    public sealed class Artwork3DCrossSection
    {
        /// <summary>
        /// The underlying parted node dictionary.
        /// </summary>
        public DictionaryToken Dictionary { get; }

        /// <summary>
        /// The origin of the clipping plane.
        /// </summary>
        public IReadOnlyList<double> Center { get; }

        /// <summary>
        /// The orientation of the clipping plane.
        /// </summary>
        public IReadOnlyList<double?> Orientation { get; }

        /// <summary>
        /// The opacity of the clipping plane.
        /// </summary>
        public double? PlaneOpacity { get; }

        /// <summary>
        /// The color of the clipping plane.
        /// </summary>
        public RGBColor PlaneColor { get; }

        /// <summary>
        /// Whether to show intersection geometry.
        /// </summary>
        public bool? IntersectionVisible { get; }

        /// <summary>
        /// The color of the intersection geometry.
        /// </summary>
        public RGBColor IntersectionColor { get; }

        /// <summary>
        /// Whether to show transparent capping.
        /// </summary>
        public bool? ShowTransparent { get; }

        /// <summary>
        /// Whether to show section for each clipping plane.
        /// </summary>
        public bool? SectionCapping { get; }

        /// <summary>
        /// Every value is stored exactly as passed, with no copying or validation. The nullable
        /// members stay null when the dictionary has no entry for them, so callers must tell
        /// "absent" apart from a false or zero value.
        /// </summary>
        internal Artwork3DCrossSection(DictionaryToken dictionary, IReadOnlyList<double> center, IReadOnlyList<double?> orientation, double? planeOpacity, RGBColor planeColor, bool? intersectionVisible, RGBColor intersectionColor, bool? showTransparent, bool? sectionCapping)
        {
            // Kept so that entries this type does not surface can still be read from the source
            // dictionary.
            Dictionary = dictionary;
            Center = center;
            // Elements are nullable, unlike Center, so a single component of the orientation can
            // be left unspecified.
            Orientation = orientation;
            PlaneOpacity = planeOpacity;
            PlaneColor = planeColor;
            IntersectionVisible = intersectionVisible;
            IntersectionColor = intersectionColor;
            ShowTransparent = showTransparent;
            SectionCapping = sectionCapping;
        }
    }
}
