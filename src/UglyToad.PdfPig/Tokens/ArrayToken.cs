using System.Collections.Generic;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// An array object.
    /// </summary>
    public sealed class ArrayToken : IDataToken<IReadOnlyList<IToken>>
    {
        /// <inheritdoc />
        public IReadOnlyList<IToken> Data { get; }

        /// <summary>
        /// The number of items.
        /// </summary>
        public int Length => Data.Count;

        /// <summary>
        /// The item at the index.
        /// </summary>
        public IToken this[int index] => Data[index];

        /// <summary>
        /// Create a new <see cref="ArrayToken"/>.
        /// </summary>
        public ArrayToken(IReadOnlyList<IToken> data)
        {
            Data = data;
        }
    }
}
