/*
 * Yields a page's annotations lazily. It resolves /Annots through the page's scanner, resolves
 * each entry the same way, and wraps each dictionary in an Annotation.
 */
using System.Collections.Generic;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Content
{
    /// <summary>
    /// A page of the document.
    /// </summary>
    public sealed class Page
    {
        private readonly DictionaryToken dictionary;
        private readonly IPdfTokenScanner scanner;

        internal Page(DictionaryToken dictionary, IPdfTokenScanner scanner)
        {
            this.dictionary = dictionary;
            this.scanner = scanner;
        }

        /// <summary>
        /// The annotations in the page's /Annots, in order.
        /// </summary>
        public IEnumerable<Annotation> GetAnnotations()
        {
            // A page without /Annots, or with a value that does not resolve to an array, yields
            // nothing instead of throwing.
            if (!(PdfDocument.Resolve(dictionary, NameToken.Annots, scanner) is ArrayToken annotations))
            {
                yield break;
            }

            foreach (var item in annotations.Data)
            {
                // Entries that do not resolve to a dictionary are skipped, so the order of the
                // rest is kept but their count can be smaller than the array's.
                if (PdfDocument.Resolve(item, scanner) is DictionaryToken annotation)
                {
                    yield return new Annotation(annotation);
                }
            }
        }
    }
}
