/*
 * Writes PDF syntax as bytes to a stream: a bare line feed, or text optionally followed by one
 * space so that consecutive operands stay separated.
 */
using System;
using System.IO;
using System.Text;

namespace UglyToad.PdfPig.Graphics.Operations
{
    /// <summary>
    /// Writes the text of PDF syntax to a stream.
    /// </summary>
    internal static class OperationWriteHelper
    {
        public static void WriteNewLine(Stream stream)
        {
            stream.WriteByte((byte)'\n');
        }

        public static void WriteText(Stream stream, string text, bool appendWhitespace = false)
        {
            // The string is encoded as UTF-8, so ASCII operators and numbers come out byte for
            // byte.
            WriteText(stream, Encoding.UTF8.GetBytes(text), appendWhitespace);
        }

        public static void WriteText(Stream stream, ReadOnlySpan<byte> text, bool appendWhitespace = false)
        {
            stream.Write(text);
            if (appendWhitespace)
            {
                stream.WriteByte((byte)' ');
            }
        }
    }
}
