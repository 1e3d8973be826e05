using System;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A string written in hexadecimal, as <c>&lt; … &gt;</c>.
    /// </summary>
    public sealed class HexToken : IDataToken<string>
    {
        /// <summary>
        /// The decoded text.
        /// </summary>
        public string Data { get; }

        /// <summary>
        /// The bytes the hexadecimal characters give.
        /// </summary>
        public byte[] Bytes { get; }

        /// <summary>
        /// Create a new <see cref="HexToken"/> from hexadecimal characters; a missing last digit is 0.
        /// </summary>
        public HexToken(ReadOnlySpan<char> characters)
        {
            Bytes = new byte[(characters.Length + 1) / 2];
            for (var i = 0; i < characters.Length; i++)
            {
                var digit = Convert.ToByte(characters[i].ToString(), 16);
                Bytes[i / 2] |= (byte)(i % 2 == 0 ? digit << 4 : digit);
            }

            Data = StringToken.Decode(Bytes, out _);
        }
    }
}
