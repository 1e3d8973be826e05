using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.CrossReference;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokenization.Scanner;

namespace UglyToad.PdfPig
{
    /// <summary>
    /// The low-level structure of a document.
    /// </summary>
    public sealed class Structure
    {
        /// <summary>
        /// The catalog of the document.
        /// </summary>
        public Catalog Catalog { get; }

        /// <summary>
        /// The trailer of the document.
        /// </summary>
        public TrailerDictionary Trailer { get; }

        /// <summary>
        /// The cross-reference of the document.
        /// </summary>
        public CrossReferenceTable CrossReferenceTable { get; }

        /// <summary>
        /// Reads the indirect objects of the document.
        /// </summary>
        public IPdfTokenScanner TokenScanner { get; }

        /// <summary>
        /// Finds the filters that decode the document's streams.
        /// </summary>
        public ILookupFilterProvider FilterProvider { get; }

        internal Structure(Catalog catalog, TrailerDictionary trailer, CrossReferenceTable crossReferenceTable, IPdfTokenScanner tokenScanner, ILookupFilterProvider filterProvider)
        {
            Catalog = catalog;
            Trailer = trailer;
            CrossReferenceTable = crossReferenceTable;
            TokenScanner = tokenScanner;
            FilterProvider = filterProvider;
        }
    }
}
