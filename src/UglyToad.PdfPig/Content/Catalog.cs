using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Content
{
    /// <summary>
    /// The root object of the document.
    /// </summary>
    public sealed class Catalog
    {
        /// <summary>
        /// The catalog dictionary.
        /// </summary>
        public DictionaryToken CatalogDictionary { get; }

        internal Catalog(DictionaryToken catalogDictionary)
        {
            CatalogDictionary = catalogDictionary;
        }
    }
}
