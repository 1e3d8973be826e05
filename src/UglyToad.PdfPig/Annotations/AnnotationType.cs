namespace UglyToad.PdfPig.Annotations
{
    /// <summary>
    /// The kind of an annotation, from its /Subtype.
    /// </summary>
    public enum AnnotationType
    {
        /// <summary>
        /// A 3D annotation, /Subtype /3D.
        /// </summary>
        Artwork3D,

        /// <summary>
        /// A rich media annotation, /Subtype /RichMedia.
        /// </summary>
        RichMedia,

        /// <summary>
        /// Any other annotation.
        /// </summary>
        Other
    }
}
