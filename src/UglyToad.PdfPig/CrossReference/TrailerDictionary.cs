using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.CrossReference
{
    /// <summary>
    /// The trailer of the document, the newest section's values winning.
    /// </summary>
    public sealed class TrailerDictionary
    {
        /// <summary>
        /// The reference of the catalog.
        /// </summary>
        public IndirectReference Root { get; }

        /// <summary>
        /// The reference of the document information dictionary, or <c>null</c>.
        /// </summary>
        public IndirectReferenceToken Info { get; }

        /// <summary>
        /// One more than the highest object number.
        /// </summary>
        public int Size { get; }

        internal TrailerDictionary(DictionaryToken dictionary)
        {
            if (!dictionary.TryGet(NameToken.Root, out IndirectReferenceToken root))
            {
                throw new PdfDocumentFormatException("The trailer has no /Root reference.");
            }

            Root = root.Data;
            Info = dictionary.TryGet(NameToken.Info, out IndirectReferenceToken info) ? info : null;
            Size = dictionary.TryGet(NameToken.Size, out NumericToken size) ? (int)size.Long : 0;
        }
    }
}
