/*
 * Turns tokens into PDF syntax bytes with one recursive switch. Objects, streams, dictionaries and
 * arrays write their parts through WriteToken again, and the other tokens write their own text
 * form. WriteCrossReferenceTable writes an xref section from the object offsets, then the trailer
 * through WriteToken, then startxref. All text goes through OperationWriteHelper.WriteText, and
 * the numbers in headers and references use the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// Writes tokens and cross-reference tables in PDF syntax.
    /// </summary>
    internal sealed class TokenWriter
    {
        /// <summary>
        /// The writer holds no state, so one shared instance serves every caller.
        /// </summary>
        public static TokenWriter Instance { get; } = new TokenWriter();

        private TokenWriter()
        {
        }

        public void WriteToken(IToken token, Stream outputStream)
        {
            switch (token)
            {
                case ObjectToken obj:
                    WriteText(outputStream, FormattableString.Invariant($"{obj.Number.ObjectNumber} {obj.Number.Generation} obj"));
                    OperationWriteHelper.WriteNewLine(outputStream);
                    WriteToken(obj.Data, outputStream);
                    OperationWriteHelper.WriteNewLine(outputStream);
                    WriteText(outputStream, "endobj");
                    OperationWriteHelper.WriteNewLine(outputStream);
                    break;
                case StreamToken stream:
                    // /Length is set from the stored bytes at write time and replaces any value
                    // already there. With returns a copy, so the token's own dictionary is not
                    // changed; 42 stored bytes give /Length 42.
                    WriteToken(stream.StreamDictionary.With(NameToken.Length, new NumericToken(stream.Data.Length)), outputStream);
                    OperationWriteHelper.WriteNewLine(outputStream);
                    WriteText(outputStream, "stream");
                    OperationWriteHelper.WriteNewLine(outputStream);
                    // The bytes are written as stored. No filter is applied here, so they must
                    // already match the stream's /Filter.
                    outputStream.Write(stream.Data.Span);
                    OperationWriteHelper.WriteNewLine(outputStream);
                    WriteText(outputStream, "endstream");
                    break;
                case DictionaryToken dictionary:
                    WriteText(outputStream, "<<");
                    // Each key and each value is followed by a space, in the dictionary's
                    // enumeration order, so the output looks like <</Type /Catalog >>.
                    foreach (var pair in dictionary.Data)
                    {
                        WriteToken(NameToken.Create(pair.Key), outputStream);
                        outputStream.WriteByte((byte)' ');
                        WriteToken(pair.Value, outputStream);
                        outputStream.WriteByte((byte)' ');
                    }

                    WriteText(outputStream, ">>");
                    break;
                case ArrayToken array:
                    WriteText(outputStream, "[");
                    foreach (var item in array.Data)
                    {
                        WriteToken(item, outputStream);
                        outputStream.WriteByte((byte)' ');
                    }

                    WriteText(outputStream, "]");
                    break;
                case NameToken name:
                    // The name's UTF-8 bytes outside 0x21 to 0x7E, the '#' itself and the
                    // delimiters become #XX, so "A B" gives /A#20B and "a#" gives /a#23.
                    WriteText(outputStream, "/" + string.Concat(Encoding.UTF8.GetBytes(name.Data).Select(x =>
                        x < 0x21 || x > 0x7E || x == '#' || "()<>[]{}/%".IndexOf((char)x) >= 0 ? $"#{x:X2}" : ((char)x).ToString())));
                    break;
                case StringToken text:
                    WriteText(outputStream, "(");
                    foreach (var b in text.GetBytes())
                    {
                        // Parentheses and backslashes are escaped, and so are line ends, which a reader would normalize.
                        var escape = "()\\\r\n".IndexOf((char)b);
                        if (escape >= 0)
                        {
                            outputStream.WriteByte((byte)'\\');
                        }

                        // Indexes 0 to 2 write the character itself after the backslash. Indexes 3
                        // and 4, which are CR and LF, write the letters r and n instead, so a CR
                        // byte becomes \r.
                        outputStream.WriteByte(escape >= 3 ? (byte)"rn"[escape - 3] : b);
                    }

                    WriteText(outputStream, ")");
                    break;
                case HexToken hex:
                    // The digits are upper case with no spaces. A token made from an odd count of
                    // digits comes back padded, so <A> is written as <A0>.
                    WriteText(outputStream, "<" + Convert.ToHexString(hex.Bytes) + ">");
                    break;
                case NumericToken number:
                    // Writes up to ten decimal places in the invariant culture, so 0.5 gives 0.5
                    // and 3.0 gives 3.
                    WriteText(outputStream, number.ToString());
                    break;
                case BooleanToken boolean:
                    WriteText(outputStream, boolean.Data ? "true" : "false");
                    break;
                case NullToken _:
                    WriteText(outputStream, "null");
                    break;
                case IndirectReferenceToken reference:
                    WriteText(outputStream, FormattableString.Invariant($"{reference.Data.ObjectNumber} {reference.Data.Generation} R"));
                    break;
                default:
                    // A null token also lands here, with an empty type name in the message.
                    throw new NotSupportedException($"Tokens of type {token?.GetType().Name} cannot be written.");
            }
        }

        /// <summary>
        /// Writes an <c>xref</c> section for the objects, in runs of consecutive object numbers, then the
        /// trailer. The stream starts at <paramref name="streamOffset"/> in the file.
        /// </summary>
        public void WriteCrossReferenceTable(IReadOnlyDictionary<IndirectReference, long> objectOffsets, DictionaryToken trailer, Stream outputStream, long streamOffset)
        {
            // Taken before "xref" is written, so startxref points at that keyword as an offset in
            // the whole file.
            var position = streamOffset + outputStream.Position;
            WriteText(outputStream, "xref");
            OperationWriteHelper.WriteNewLine(outputStream);

            var entries = objectOffsets.OrderBy(x => x.Key.ObjectNumber).ToList();
            var start = 0;
            while (start < entries.Count)
            {
                var end = start + 1;
                // The run grows while the object numbers are consecutive, so objects 1, 2, 3 and 7
                // give the subsections "1 3" and "7 1".
                while (end < entries.Count && entries[end].Key.ObjectNumber == entries[end - 1].Key.ObjectNumber + 1)
                {
                    end++;
                }

                WriteText(outputStream, FormattableString.Invariant($"{entries[start].Key.ObjectNumber} {end - start}"));
                OperationWriteHelper.WriteNewLine(outputStream);
                // Each entry is marked in use; offset 1234 with generation 0 gives "0000001234
                // 00000 n".
                for (var i = start; i < end; i++)
                {
                    // Each entry is exactly 20 bytes, its end of line included.
                    WriteText(outputStream, FormattableString.Invariant($"{entries[i].Value:D10} {entries[i].Key.Generation:D5} n\r\n"));
                }

                start = end;
            }

            WriteText(outputStream, "trailer");
            OperationWriteHelper.WriteNewLine(outputStream);
            // The trailer is written as given, so entries such as /Size and /Prev come from the
            // caller.
            WriteToken(trailer, outputStream);
            OperationWriteHelper.WriteNewLine(outputStream);
            WriteText(outputStream, "startxref");
            OperationWriteHelper.WriteNewLine(outputStream);
            WriteText(outputStream, FormattableString.Invariant($"{position}"));
            OperationWriteHelper.WriteNewLine(outputStream);
            WriteText(outputStream, "%%EOF");
        }

        private static void WriteText(Stream stream, string text)
        {
            OperationWriteHelper.WriteText(stream, text);
        }
    }
}
