/*
 * Compresses bytes into a zlib-wrapped deflate buffer, the form that the FlateDecode filter reads.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// Compresses data for the FlateDecode filter.
    /// </summary>
    internal static class DataCompressor
    {
        public static byte[] CompressBytes(ReadOnlySpan<byte> bytes)
        {
            using (var output = new MemoryStream())
            {
                // The leaveOpen argument keeps output readable after this using disposes zlib, and
                // that disposal flushes the last block before ToArray.
                using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
                {
                    zlib.Write(bytes);
                }

                return output.ToArray();
            }
        }
    }
}
