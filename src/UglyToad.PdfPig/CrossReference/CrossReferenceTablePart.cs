using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.CrossReference
{
    /// <summary>
    /// One cross-reference section of the file.
    /// </summary>
    public sealed class CrossReferenceTablePart
    {
        /// <summary>
        /// The trailer of a table, or the dictionary of a cross-reference stream.
        /// </summary>
        public DictionaryToken Dictionary { get; }

        /// <summary>
        /// Whether the section is a table or a stream.
        /// </summary>
        public CrossReferenceType Type { get; }

        /// <summary>
        /// The offset of the section in the file, as startxref or /Prev gave it.
        /// </summary>
        public long Offset { get; }

        internal CrossReferenceTablePart(DictionaryToken dictionary, CrossReferenceType type, long offset)
        {
            Dictionary = dictionary;
            Type = type;
            Offset = offset;
        }
    }
}
