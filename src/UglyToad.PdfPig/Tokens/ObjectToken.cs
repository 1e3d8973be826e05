using UglyToad.PdfPig.Core;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// An indirect object, written as <c>n g obj … endobj</c>.
    /// </summary>
    public sealed class ObjectToken : IDataToken<IToken>
    {
        /// <summary>
        /// Where the object is stored.
        /// </summary>
        public XrefLocation Position { get; }

        /// <summary>
        /// The object number and generation.
        /// </summary>
        public IndirectReference Number { get; }

        /// <inheritdoc />
        public IToken Data { get; }

        /// <summary>
        /// Create a new <see cref="ObjectToken"/>.
        /// </summary>
        public ObjectToken(XrefLocation position, IndirectReference number, IToken data)
        {
            Position = position;
            Number = number;
            Data = data;
        }
    }
}
