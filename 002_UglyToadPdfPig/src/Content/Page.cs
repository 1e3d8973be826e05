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
        private readonly IPdfTokenScanner scanner;

        /// <summary>
        /// The number of the page, from 1.
        /// </summary>
        public int Number { get; }

        /// <summary>
        /// The page dictionary.
        /// </summary>
        public DictionaryToken Dictionary { get; }

        internal Page(int number, DictionaryToken dictionary, IPdfTokenScanner scanner)
        {
            Number = number;
            Dictionary = dictionary;
            this.scanner = scanner;
        }

        /// <summary>
        /// The annotations in the page's /Annots, in order.
        /// </summary>
        public IEnumerable<Annotation> GetAnnotations()
        {
            if (!(PdfDocument.Resolve(Dictionary, NameToken.Annots, scanner) is ArrayToken annotations))
            {
                yield break;
            }

            foreach (var item in annotations.Data)
            {
                if (PdfDocument.Resolve(item, scanner) is DictionaryToken annotation)
                {
                    yield return new Annotation(annotation);
                }
            }
        }
    }
}
