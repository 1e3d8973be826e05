using System;
using System.Collections.Generic;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.CrossReference;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig
{
    /// <summary>
    /// A PDF document read from its bytes.
    /// </summary>
    public sealed class PdfDocument
    {
        private readonly IReadOnlyList<DictionaryToken> pages;

        /// <summary>
        /// The bytes of the file.
        /// </summary>
        public IInputBytes InputBytes { get; }

        /// <summary>
        /// The low-level structure of the document.
        /// </summary>
        public Structure Structure { get; }

        /// <summary>
        /// Whether the trailer has /Encrypt. Nothing is decrypted.
        /// </summary>
        public bool IsEncrypted { get; }

        /// <summary>
        /// The number of pages.
        /// </summary>
        public int NumberOfPages => pages.Count;

        private PdfDocument(IInputBytes inputBytes, Structure structure, bool isEncrypted, IReadOnlyList<DictionaryToken> pages)
        {
            InputBytes = inputBytes;
            Structure = structure;
            IsEncrypted = isEncrypted;
            this.pages = pages;
        }

        /// <summary>
        /// Open a document from the bytes of a PDF file.
        /// </summary>
        public static PdfDocument Open(byte[] fileBytes)
        {
            if (fileBytes == null)
            {
                throw new ArgumentNullException(nameof(fileBytes));
            }

            var crossReferenceTable = CrossReferenceParser.Parse(fileBytes, out var trailerDictionary);
            var trailer = new TrailerDictionary(trailerDictionary);
            var filterProvider = DefaultFilterProvider.Instance;
            var scanner = new PdfTokenScanner(fileBytes, crossReferenceTable.ObjectOffsets, filterProvider);

            if (!(scanner.Get(trailer.Root)?.Data is DictionaryToken catalog))
            {
                throw new PdfDocumentFormatException($"The catalog {trailer.Root} is not a dictionary.");
            }

            var pages = new List<DictionaryToken>();
            AddPages(Resolve(catalog, NameToken.Pages, scanner), scanner, pages);

            var structure = new Structure(new Catalog(catalog), trailer, crossReferenceTable, scanner, filterProvider);
            return new PdfDocument(new MemoryInputBytes(fileBytes), structure, trailerDictionary.ContainsKey(NameToken.Encrypt), pages);
        }

        /// <summary>
        /// The page with the given number, from 1.
        /// </summary>
        public Page GetPage(int pageNumber)
        {
            if (pageNumber < 1 || pageNumber > pages.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(pageNumber), $"The document has {pages.Count} pages.");
            }

            return new Page(pages[pageNumber - 1], Structure.TokenScanner);
        }

        /// <summary>
        /// The leaves of the page tree, in order: a node with /Kids is walked, any other node is a page.
        /// </summary>
        private static void AddPages(IToken node, IPdfTokenScanner scanner, List<DictionaryToken> pages)
        {
            if (!(node is DictionaryToken dictionary))
            {
                return;
            }

            if (!(Resolve(dictionary, NameToken.Kids, scanner) is ArrayToken kids))
            {
                pages.Add(dictionary);
                return;
            }

            foreach (var kid in kids.Data)
            {
                AddPages(Resolve(kid, scanner), scanner, pages);
            }
        }

        internal static IToken Resolve(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
        {
            return dictionary.TryGet(key, out var value) ? Resolve(value, scanner) : null;
        }

        internal static IToken Resolve(IToken token, IPdfTokenScanner scanner)
        {
            return token is IndirectReferenceToken reference ? scanner.Get(reference.Data)?.Data : token;
        }
    }
}
