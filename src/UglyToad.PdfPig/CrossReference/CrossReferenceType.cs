namespace UglyToad.PdfPig.CrossReference
{
    /// <summary>
    /// The form of a cross-reference section.
    /// </summary>
    public enum CrossReferenceType
    {
        /// <summary>
        /// An <c>xref</c> table followed by a trailer.
        /// </summary>
        Table,

        /// <summary>
        /// A cross-reference stream.
        /// </summary>
        Stream
    }
}
