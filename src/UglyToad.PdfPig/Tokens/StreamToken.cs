using System;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A stream: a dictionary and the data as stored, before any filter is applied.
    /// </summary>
    public sealed class StreamToken : IDataToken<ReadOnlyMemory<byte>>
    {
        /// <summary>
        /// The stream dictionary.
        /// </summary>
        public DictionaryToken StreamDictionary { get; }

        /// <inheritdoc />
        public ReadOnlyMemory<byte> Data { get; }

        /// <summary>
        /// Create a new <see cref="StreamToken"/>.
        /// </summary>
        public StreamToken(DictionaryToken streamDictionary, ReadOnlyMemory<byte> data)
        {
            StreamDictionary = streamDictionary;
            Data = data;
        }
    }
}
