/*
 * Builds the objects that embed a file, and works with the keys of the embedded files name tree.
 * The stream from CreateStream needs an indirect reference before CreateFileSpecification can
 * point to it through /EF. The key helpers judge a string by its decoded text (HasName) or by its
 * bytes as written (IsUtf16, CompareKeys), and treat hex and text keys alike.
 */
using System;
using System.Collections.Generic;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// Creates the objects of an embedded file and compares the keys of the embedded files name tree.
    /// </summary>
    internal static class EmbeddedFileFactory
    {
        public static void Validate(string name, EmbeddedFileOptions options)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("An embedded file needs a name.", nameof(name));
            }

            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
        }

        public static StreamToken CreateStream(ReadOnlyMemory<byte> bytes, EmbeddedFileOptions options)
        {
            // /Size holds the length before compression, so 1000 input bytes give /Size 1000 while
            // the stored data is usually shorter. /Length is not set here, because TokenWriter
            // adds it from the stored data.
            var parameters = new Dictionary<NameToken, IToken> { { NameToken.Size, new NumericToken(bytes.Length) } };
            var dictionary = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.EmbeddedFile },
                { NameToken.Filter, NameToken.FlateDecode },
                { NameToken.Params, new DictionaryToken(parameters) }
            };

            return new StreamToken(new DictionaryToken(dictionary), DataCompressor.CompressBytes(bytes.Span));
        }

        public static Dictionary<NameToken, IToken> CreateFileSpecification(StringToken name, IndirectReferenceToken stream, string description)
        {
            var embedded = new Dictionary<NameToken, IToken> { { NameToken.F, stream }, { NameToken.Uf, stream } };
            var specification = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Filespec },
                { NameToken.F, name },
                { NameToken.Uf, name },
                { NameToken.Ef, new DictionaryToken(embedded) }
            };

            // An empty description still writes /Desc; only null leaves it out.
            if (description != null)
            {
                specification[NameToken.Desc] = new StringToken(description);
            }

            return specification;
        }

        public static NameToken GetRelationship(AssociatedFileRelationship relationship)
        {
            // The enum member's name becomes the name's text, so EncryptedPayload gives
            // /EncryptedPayload.
            return NameToken.Create(relationship.ToString());
        }

        /// <summary>
        /// Whether the key is a text or hex string whose decoded text is the name.
        /// </summary>
        public static bool HasName(IToken key, StringToken name)
        {
            return key switch
            {
                StringToken text => text.Data == name.Data,
                HexToken hex => hex.Data == name.Data,
                _ => false
            };
        }

        public static bool IsUtf16(IToken key)
        {
            // A text key has the byte-order mark only when GetBytes chooses UTF-16BE, either
            // because IsUtf16 is set or because a character is above 0xFF. A hex key is judged on
            // its raw bytes, and any other token gives no bytes and false.
            var bytes = GetBytes(key);
            return bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF;
        }

        public static IToken ToUtf16(StringToken name)
        {
            // Forces UTF-16BE even for text that fits one byte a character, so "a" becomes FE FF
            // 00 61.
            return new StringToken(name.Data, true);
        }

        /// <summary>
        /// Name trees are sorted by the bytes of their keys, compared byte by byte.
        /// </summary>
        public static int CompareKeys(IToken x, IToken y)
        {
            // A shorter key that is a prefix of another sorts first, so "ab" comes before "abc".
            // Keys that are not strings compare as empty and sort no later than any string.
            return GetBytes(x).AsSpan().SequenceCompareTo(GetBytes(y));
        }

        private static byte[] GetBytes(IToken key)
        {
            return key switch
            {
                StringToken text => text.GetBytes(),
                HexToken hex => hex.Bytes,
                _ => Array.Empty<byte>()
            };
        }
    }
}
