using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UglyToad.PdfPig.Tests
{
    /// <summary>
    /// Writes small PDF files with a classic cross-reference table for the tests.
    /// </summary>
    internal static class TestPdf
    {
        /// <summary>
        /// A file whose objects, a string or the bytes of a body each, are numbered from 1.
        /// </summary>
        public static byte[] Create(string trailer, params object[] objects)
        {
            var output = new MemoryStream();
            Write(output, "%PDF-1.7\n");
            var offsets = new List<long>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(output.Position);
                Write(output, $"{i + 1} 0 obj\n");
                output.Write(objects[i] as byte[] ?? Encoding.Latin1.GetBytes((string)objects[i]));
                Write(output, "\nendobj\n");
            }

            var xref = output.Position;
            Write(output, $"xref\n0 {objects.Length + 1}\n0000000000 65535 f\r\n" + string.Concat(offsets.Select(x => $"{x:D10} 00000 n\r\n")));
            Write(output, $"trailer\n<< /Size {objects.Length + 1} {trailer} >>\nstartxref\n{xref}\n%%EOF\n");
            return output.ToArray();
        }

        /// <summary>
        /// The body of a stream object with the dictionary's entries and the data.
        /// </summary>
        public static byte[] Stream(string dictionary, byte[] data)
        {
            return Encoding.Latin1.GetBytes($"<< {dictionary} /Length {data.Length} >>\nstream\n").Concat(data).Concat("\nendstream"u8.ToArray()).ToArray();
        }

        public static byte[] Flate(string text)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal))
            {
                zlib.Write(Encoding.Latin1.GetBytes(text));
            }

            return output.ToArray();
        }

        public static byte[] Data(string name) => File.ReadAllBytes(Path.Combine("Data", name));

        private static void Write(Stream output, string text) => output.Write(Encoding.Latin1.GetBytes(text));
    }
}
