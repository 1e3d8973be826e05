using System.Collections.Generic;
using UglyToad.PdfPig.Core;

namespace UglyToad.PdfPig.CrossReference
{
    /// <summary>
    /// The cross-reference of the document: its sections and where each object in use is stored.
    /// </summary>
    public sealed class CrossReferenceTable
    {
        /// <summary>
        /// The sections, newest first. Empty when the objects were found by a brute-force search.
        /// </summary>
        public IReadOnlyList<CrossReferenceTablePart> Parts { get; }

        /// <summary>
        /// Where each object in use is stored, the newest section's entry winning.
        /// </summary>
        public IReadOnlyDictionary<IndirectReference, XrefLocation> ObjectOffsets { get; }

        /// <summary>
        /// Whether the cross-reference could not be read and the objects were found by scanning the file.
        /// </summary>
        public bool IsBruteForced { get; }

        internal CrossReferenceTable(IReadOnlyList<CrossReferenceTablePart> parts, IReadOnlyDictionary<IndirectReference, XrefLocation> objectOffsets, bool isBruteForced)
        {
            Parts = parts;
            ObjectOffsets = objectOffsets;
            IsBruteForced = isBruteForced;
        }
    }
}
