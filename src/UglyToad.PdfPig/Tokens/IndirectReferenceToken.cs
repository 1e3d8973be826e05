using UglyToad.PdfPig.Core;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A reference to an indirect object, written as <c>n g R</c>.
    /// </summary>
    public sealed class IndirectReferenceToken : IDataToken<IndirectReference>
    {
        /// <inheritdoc />
        public IndirectReference Data { get; }

        /// <summary>
        /// Create a new <see cref="IndirectReferenceToken"/>.
        /// </summary>
        public IndirectReferenceToken(IndirectReference data)
        {
            Data = data;
        }
    }
}
