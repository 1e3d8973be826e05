using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Annotations
{
    /// <summary>
    /// An annotation of a page.
    /// </summary>
    public sealed class Annotation
    {
        /// <summary>
        /// The kind of the annotation.
        /// </summary>
        public AnnotationType Type { get; }

        /// <summary>
        /// The annotation dictionary.
        /// </summary>
        public DictionaryToken AnnotationDictionary { get; }

        internal Annotation(DictionaryToken annotationDictionary)
        {
            AnnotationDictionary = annotationDictionary;
            annotationDictionary.TryGet(NameToken.Subtype, out NameToken subtype);
            Type = subtype?.Data switch
            {
                "3D" => AnnotationType.Artwork3D,
                "RichMedia" => AnnotationType.RichMedia,
                _ => AnnotationType.Other
            };
        }
    }
}
