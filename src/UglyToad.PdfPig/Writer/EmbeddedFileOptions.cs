namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// Settings of a file embedded by an incremental update.
    /// </summary>
    public sealed class EmbeddedFileOptions
    {
        /// <summary>
        /// The description of the file, written as /Desc, or <c>null</c>.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The relationship written for a PDF/A-3 document.
        /// </summary>
        public AssociatedFileRelationship Relationship { get; set; } = AssociatedFileRelationship.Unspecified;
    }
}
