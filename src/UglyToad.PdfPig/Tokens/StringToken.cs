using System;
using System.Linq;
using System.Text;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A text string, written as <c>( … )</c>.
    /// </summary>
    public sealed class StringToken : IDataToken<string>
    {
        /// <inheritdoc />
        public string Data { get; }

        /// <summary>
        /// Whether the bytes of the string are UTF-16BE with a byte-order mark, rather than one byte a character.
        /// </summary>
        public bool IsUtf16 { get; }

        /// <summary>
        /// Create a new <see cref="StringToken"/>.
        /// </summary>
        public StringToken(string data, bool isUtf16 = false)
        {
            Data = data;
            IsUtf16 = isUtf16;
        }

        /// <summary>
        /// The bytes of the string in its encoding. Text that one byte a character cannot hold is written as UTF-16BE.
        /// </summary>
        public byte[] GetBytes()
        {
            if (!IsUtf16 && Data.All(x => x <= 0xFF))
            {
                return Encoding.Latin1.GetBytes(Data);
            }

            return Encoding.BigEndianUnicode.GetPreamble().Concat(Encoding.BigEndianUnicode.GetBytes(Data)).ToArray();
        }

        /// <summary>
        /// Decodes a text string: UTF-16BE after its byte-order mark, otherwise one byte a character.
        /// </summary>
        internal static string Decode(ReadOnlySpan<byte> bytes, out bool isUtf16)
        {
            isUtf16 = bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF;
            return isUtf16 ? Encoding.BigEndianUnicode.GetString(bytes.Slice(2)) : Encoding.Latin1.GetString(bytes);
        }
    }
}
