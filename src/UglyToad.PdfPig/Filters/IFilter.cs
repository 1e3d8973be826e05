using System;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Filters
{
    /// <summary>
    /// Decodes the data of a stream.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Decode the data with the filter's parameters from /DecodeParms.
        /// </summary>
        ReadOnlyMemory<byte> Decode(ReadOnlyMemory<byte> input, DictionaryToken parameters);
    }
}
