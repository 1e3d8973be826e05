/*
 * Main opens the file named by the first argument from memory and walks every page's annotations,
 * printing the details of each one that Artwork3D.TryCreate accepts. With three arguments it then
 * embeds the second file by an incremental update of the same opened document and writes the
 * result to the third path.
 */
using System;
using System.IO;
using UglyToad.PdfPig.Artwork;
using UglyToad.PdfPig.Writer;

namespace UglyToad.PdfPig.Example
{
    /// <summary>
    /// Prints the 3D artwork of a PDF's annotations and, given a file, embeds it by an incremental update.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        public static int Main(string[] args)
        {
            // Only one argument (read only) or three (read and write) are accepted; any other
            // count prints the usage and returns 1.
            if (args.Length != 1 && args.Length != 3)
            {
                Console.WriteLine("Usage: dotnet run --project examples/UglyToad.PdfPig.Example -- INPUT.pdf [FILE OUTPUT.pdf]");
                return 1;
            }

            var document = PdfDocument.Open(File.ReadAllBytes(args[0]));
            var structure = document.Structure;
            // Pages are numbered from 1, so the loop runs to NumberOfPages inclusive.
            for (var number = 1; number <= document.NumberOfPages; number++)
            {
                foreach (var annotation in document.GetPage(number).GetAnnotations())
                {
                    // Annotations that are not 3D artwork fail TryCreate and are skipped without
                    // output.
                    if (Artwork3D.TryCreate(annotation, structure.TokenScanner, structure.FilterProvider, out var artwork))
                    {
                        Console.WriteLine($"Page {number}: {artwork.Source} artwork, format {artwork.Format}, {artwork.GetData().Length} bytes of data");
                        Console.WriteLine($"  Views: {string.Join(", ", artwork.Views)}");
                        Console.WriteLine($"  Default view: {artwork.DefaultView?.ToString() ?? "(none)"}");
                    }
                }
            }

            if (args.Length == 3)
            {
                var builder = new PdfIncrementalUpdateBuilder(document);
                // Only the file name, not its directory, becomes the embedded file's name.
                builder.AddEmbeddedFile(Path.GetFileName(args[1]), File.ReadAllBytes(args[1]));
                File.WriteAllBytes(args[2], builder.Build());
                Console.WriteLine($"Wrote {args[2]}, an incremental update of {args[0]} that embeds {Path.GetFileName(args[1])}.");
            }

            return 0;
        }
    }
}
