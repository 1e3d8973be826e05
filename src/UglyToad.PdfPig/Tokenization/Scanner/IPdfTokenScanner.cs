using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Tokenization.Scanner
{
    /// <summary>
    /// Reads the indirect objects of a document.
    /// </summary>
    public interface IPdfTokenScanner
    {
        /// <summary>
        /// The object with the given reference, or <c>null</c> when the cross-reference does not list it.
        /// </summary>
        /// <exception cref="PdfDocumentFormatException">The object is malformed.</exception>
        ObjectToken Get(IndirectReference reference);
    }
}
