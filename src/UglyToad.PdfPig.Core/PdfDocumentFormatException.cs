using System;

namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// Thrown when a PDF file is not well formed.
    /// </summary>
    public class PdfDocumentFormatException : Exception
    {
        /// <summary>
        /// Create a new <see cref="PdfDocumentFormatException"/>.
        /// </summary>
        public PdfDocumentFormatException(string message) : base(message)
        {
        }
    }
}
