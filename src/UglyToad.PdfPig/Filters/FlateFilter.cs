/*
 * Decodes FlateDecode data: the zlib bytes are inflated in full into an array, and then, if
 * /DecodeParms asks for a PNG predictor (10 or more), the filter on each row is undone. The
 * predictor settings are read from the parameter dictionary, falling back to defaults when absent.
 * The byte sizes of a pixel and of a row are worked out from them before the rows are rebuilt.
 * Predictor 1 returns the inflated bytes as they are, and any other value below 10 throws.
 */
using System;
using System.IO;
using System.IO.Compression;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Filters
{
    /// <summary>
    /// The FlateDecode filter: zlib data, with an optional PNG predictor.
    /// </summary>
    internal sealed class FlateFilter : IFilter
    {
        public ReadOnlyMemory<byte> Decode(ReadOnlyMemory<byte> input, DictionaryToken parameters)
        {
            byte[] data;
            using (var zlib = new ZLibStream(MemoryHelper.AsReadOnlyMemoryStream(input), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zlib.CopyTo(output);
                data = output.ToArray();
            }

            // The default of 1 means a stream with no /DecodeParms skips prediction entirely.
            var predictor = GetParameter(parameters, NameToken.Predictor, 1);
            if (predictor == 1)
            {
                return data;
            }

            if (predictor < 10)
            {
                throw new NotSupportedException($"The predictor {predictor} is not supported.");
            }

            var bitsPerPixel = GetParameter(parameters, NameToken.Colors, 1) * GetParameter(parameters, NameToken.BitsPerComponent, 8);
            // Example: Colors 3, BitsPerComponent 8 and Columns 100 give 24 bits per pixel, 3
            // bytes per pixel and a row of (2400 + 7) / 8 = 300 bytes. The + 7 rounds a partial
            // last byte up, and Math.Max keeps a pixel at least 1 byte when there are fewer than 8
            // bits per pixel.
            return RemovePngPredictor(data, Math.Max(1, bitsPerPixel / 8), (bitsPerPixel * GetParameter(parameters, NameToken.Columns, 1) + 7) / 8);
        }

        private static int GetParameter(DictionaryToken parameters, NameToken name, int defaultValue)
        {
            return parameters.TryGet(name, out NumericToken value) ? (int)value.Long : defaultValue;
        }

        /// <summary>
        /// Each row starts with a byte naming the PNG filter of that row: none, sub, up, average or Paeth.
        /// </summary>
        private static byte[] RemovePngPredictor(byte[] data, int bytesPerPixel, int rowLength)
        {
            // Each stored row is one filter-type byte plus rowLength data bytes, and the integer
            // division drops a trailing partial row; for example, 606 bytes with rowLength 300
            // give 2 rows.
            var rows = data.Length / (rowLength + 1);
            var result = new byte[rows * rowLength];
            for (var row = 0; row < rows; row++)
            {
                var type = data[row * (rowLength + 1)];
                var offset = row * rowLength;
                for (var i = 0; i < rowLength; i++)
                {
                    var raw = data[row * (rowLength + 1) + 1 + i];
                    // Neighbours are read from the already rebuilt output, not the raw input, and
                    // count as 0 when they fall outside the image (first row or first pixel).
                    var left = i >= bytesPerPixel ? result[offset + i - bytesPerPixel] : 0;
                    var up = row > 0 ? result[offset + i - rowLength] : 0;
                    var upLeft = row > 0 && i >= bytesPerPixel ? result[offset + i - rowLength - bytesPerPixel] : 0;
                    var prediction = type switch
                    {
                        0 => 0,
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => throw new PdfDocumentFormatException($"Unknown PNG filter type {type}.")
                    };
                    // The cast wraps modulo 256, so a raw 200 plus a prediction of 100 gives 44.
                    result[offset + i] = (byte)(raw + prediction);
                }
            }

            return result;
        }

        private static int Paeth(int left, int up, int upLeft)
        {
            // Picks the neighbour nearest to left + up - upLeft, with ties going to left and then
            // to up. Example: left 10, up 20 and upLeft 15 give an estimate of 15 and distances 5,
            // 5 and 0, so upLeft is returned.
            var estimate = left + up - upLeft;
            var toLeft = Math.Abs(estimate - left);
            var toUp = Math.Abs(estimate - up);
            var toUpLeft = Math.Abs(estimate - upLeft);
            return toLeft <= toUp && toLeft <= toUpLeft ? left : toUp <= toUpLeft ? up : upLeft;
        }
    }
}
