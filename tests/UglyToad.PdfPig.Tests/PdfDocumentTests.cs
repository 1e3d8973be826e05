/*
 * Opens PDF bytes built by TestPdf or read from its Data folder and checks what PdfDocument
 * exposes: pages and annotations, classic and stream cross-reference sections, a hybrid file, an
 * incremental update, and how strings, names and streams are lexed. Objects are looked up through
 * document.Structure, whose TokenScanner resolves an IndirectReference to the parsed object.
 */
using System;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.CrossReference;
using UglyToad.PdfPig.Tokens;
using Xunit;

namespace UglyToad.PdfPig.Tests
{
    public class PdfDocumentTests
    {
        [Fact]
        public void ReadsPagesAndAnnotationsThroughAClassicTable()
        {
            // Objects are numbered 1 to 6 in argument order. The root's second kid is an inline
            // Pages node, and page 2's /Annots mixes a reference, an inline dictionary and a null.
            var document = PdfDocument.Open(TestPdf.Create("/Root 1 0 R /Info 6 0 R",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R << /Type /Pages /Kids [4 0 R] >>] /Count 2 >>",
                "<< /Type /Page >>",
                "<< /Type /Page /Annots [5 0 R << /Subtype /RichMedia >> null] >>",
                "<< /Subtype /3D >>",
                "<< /Title (t) >>"));

            Assert.Equal(2, document.NumberOfPages);
            Assert.Empty(document.GetPage(1).GetAnnotations());
            // The order follows /Annots: object 5 (/3D) first, then the inline /RichMedia
            // dictionary, while the null entry yields no annotation.
            Assert.Equal(new[] { AnnotationType.Artwork3D, AnnotationType.RichMedia }, document.GetPage(2).GetAnnotations().Select(x => x.Type));

            var structure = document.Structure;
            Assert.Equal(CrossReferenceType.Table, Assert.Single(structure.CrossReferenceTable.Parts).Type);
            // Six objects are in use; the free entry 0 is not counted.
            Assert.Equal(6, structure.CrossReferenceTable.ObjectOffsets.Count);
            Assert.Equal(new IndirectReference(1, 0), structure.Trailer.Root);
            Assert.Equal(6, structure.Trailer.Info.Data.ObjectNumber);
            // TestPdf writes /Size as the object count plus one, 6 + 1.
            Assert.Equal(7, structure.Trailer.Size);
            Assert.True(structure.Catalog.CatalogDictionary.ContainsKey(NameToken.Pages));
            Assert.False(document.IsEncrypted);
        }

        [Fact]
        public void ReadsACrossReferenceStreamAndObjectStreams()
        {
            var document = PdfDocument.Open(TestPdf.Data("objectstreams.pdf"));
            var structure = document.Structure;

            Assert.Equal(CrossReferenceType.Stream, Assert.Single(structure.CrossReferenceTable.Parts).Type);
            // The root is found only as a member of an object stream.
            Assert.True(structure.CrossReferenceTable.ObjectOffsets[structure.Trailer.Root].IsInObjectStream);
            Assert.Equal(new[] { AnnotationType.Other, AnnotationType.Other }, document.GetPage(1).GetAnnotations().Select(x => x.Type));

            var stream = (StreamToken)structure.TokenScanner.Get(new IndirectReference(6, 0)).Data;
            Assert.Equal("BT /F1 12 Tf 10 10 Td (Hello) Tj ET", Encoding.ASCII.GetString(PdfExtensions.Decode(stream, structure.FilterProvider, structure.TokenScanner).Span));

            // A hybrid file's table marks the objects of object streams free; its /XRefStm stream gives them.
            var original = TestPdf.Data("objectstreams.pdf");
            var offsets = structure.CrossReferenceTable.ObjectOffsets;
            // Each entry is ten offset digits, a generation and n or f, ending in CR LF, 20 bytes
            // in all. Only entries 1, 6 and 7 are in use, so /Root 2 0 R can only come from object
            // 7, where /XRefStm points. startxref is original.Length because the table begins
            // right after the old bytes.
            var table = $"xref\n0 8\n0000000000 65535 f\r\n{offsets[new IndirectReference(1, 0)].Value:D10} 00000 n\r\n"
                + string.Concat(Enumerable.Repeat("0000000000 65535 f\r\n", 4))
                + $"{offsets[new IndirectReference(6, 0)].Value:D10} 00000 n\r\n{offsets[new IndirectReference(7, 0)].Value:D10} 00000 n\r\n"
                + $"trailer\n<< /Size 8 /Root 2 0 R /XRefStm {offsets[new IndirectReference(7, 0)].Value} >>\nstartxref\n{original.Length}\n%%EOF\n";
            var hybrid = PdfDocument.Open(original.Concat(Encoding.ASCII.GetBytes(table)).ToArray());

            Assert.Equal(new[] { CrossReferenceType.Table, CrossReferenceType.Stream }, hybrid.Structure.CrossReferenceTable.Parts.Select(x => x.Type));
            // The appended table was parsed, not recovered by scanning the file.
            Assert.False(hybrid.Structure.CrossReferenceTable.IsBruteForced);
            Assert.Equal(2, hybrid.GetPage(1).GetAnnotations().Count());
        }

        [Fact]
        public void TheNewestSectionOfAnIncrementalUpdateWins()
        {
            var original = TestPdf.Create("/Root 1 0 R", "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [] >>", "(old)");
            var previous = PdfDocument.Open(original).Structure.CrossReferenceTable.Parts[0].Offset;
            var update = "3 0 obj\n(new)\nendobj\n";
            // This is computed before the xref text is appended, so it marks the end of the new
            // object. The table's one entry for object 3 points at original.Length, where that
            // object starts.
            var xref = original.Length + update.Length;
            update += $"xref\n3 1\n{original.Length:D10} 00000 n\r\ntrailer\n<< /Size 4 /Root 1 0 R /Prev {previous} >>\nstartxref\n{xref}\n%%EOF\n";

            var structure = PdfDocument.Open(original.Concat(Encoding.ASCII.GetBytes(update)).ToArray()).Structure;

            Assert.Equal("new", ((StringToken)structure.TokenScanner.Get(new IndirectReference(3, 0)).Data).Data);
            // Parts run newest first; the older one is the section that /Prev names.
            Assert.Equal(new long[] { xref, previous }, structure.CrossReferenceTable.Parts.Select(x => x.Offset));
            // Object 3 counts once, with the newer offset that yields "new".
            Assert.Equal(3, structure.CrossReferenceTable.ObjectOffsets.Count);
        }

        [Fact]
        public void ReadsStringsNamesAndAnIndirectLength()
        {
            // Object 3's /Length 4 0 R resolves through object 4, which holds 5. Object 6 has a
            // key without a value, and there is no object 7.
            var structure = PdfDocument.Open(TestPdf.Create("/Root 1 0 R",
                "<< /Type /Catalog >>",
                "[(a\\(b\\)\\\\\\n\\101\\60x\\q) (one\r\ntwo\\\r\nthree (nested)) (\\376\\377\\000A\\000\\351) <FEFF00e90041> <48656C6C6F2> /A#20B#2f]",
                TestPdf.Stream("/Length 4 0 R", Encoding.ASCII.GetBytes("12345")),
                "5",
                "<< /Filter /LZWDecode /Length 0 >>\nstream\n\nendstream",
                "<< /Key >>")).Structure;
            var scanner = structure.TokenScanner;
            var items = ((ArrayToken)scanner.Get(new IndirectReference(2, 0)).Data).Data;

            // \101 is octal 65, which is A. The two-digit \60 is octal 48, which is 0, so the x
            // after it stays plain. The unknown escape \q keeps only the q.
            Assert.Equal("a(b)\\\nA0xq", ((StringToken)items[0]).Data);
            // A bare CR LF becomes one newline, while a backslash before CR LF is a line
            // continuation and vanishes. Balanced parentheses stay as text.
            Assert.Equal("one\ntwothree (nested)", ((StringToken)items[1]).Data);
            // \376\377 is the FE FF byte order mark, so the rest decodes as UTF-16BE: 00 41 is A
            // and 00 E9 is é.
            Assert.Equal("Aé", ((StringToken)items[2]).Data);
            Assert.True(((StringToken)items[2]).IsUtf16);
            Assert.Equal("éA", ((HexToken)items[3]).Data);
            // With an odd digit count, the final 2 is read as 20, a space.
            Assert.Equal("Hello ", ((HexToken)items[4]).Data);
            Assert.Equal(NameToken.Create("A B/"), items[5]);

            Assert.Equal("12345", Encoding.ASCII.GetString(((StreamToken)scanner.Get(new IndirectReference(3, 0)).Data).Data.Span));
            var lzw = (StreamToken)scanner.Get(new IndirectReference(5, 0)).Data;
            Assert.Throws<NotSupportedException>(() => PdfExtensions.Decode(lzw, structure.FilterProvider, scanner));
            // A dictionary key without a value makes the whole read throw.
            Assert.Throws<PdfDocumentFormatException>(() => scanner.Get(new IndirectReference(6, 0)));
            Assert.Null(scanner.Get(new IndirectReference(7, 0)));
        }
    }
}
