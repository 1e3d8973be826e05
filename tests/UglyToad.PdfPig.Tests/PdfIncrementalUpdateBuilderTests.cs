/*
 * Exercises PdfIncrementalUpdateBuilder, which takes an opened PdfDocument, collects added,
 * replaced and removed objects and embedded files, and writes them after the original bytes on
 * Build. Tests reopen the output with PdfDocument to check that the original is a byte-for-byte
 * prefix and that objects, the embedded files name tree and the catalog's /AF read back.
 * Unsupported input raises NotSupportedException from the constructor or from Build, and bad
 * arguments raise ArgumentException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.CrossReference;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace UglyToad.PdfPig.Tests
{
    public class PdfIncrementalUpdateBuilderTests
    {
        /// <summary>
        /// Objects 1 to 3 are always the catalog, the Pages node and its single page. Extra objects
        /// are numbered from 4, and catalogEntries and trailer are spliced into the catalog and
        /// trailer dictionaries.
        /// </summary>
        private static byte[] Create(string catalogEntries = "", string trailer = "", params object[] objects)
        {
            return TestPdf.Create("/Root 1 0 R " + trailer, new object[]
            {
                $"<< /Type /Catalog /Pages 2 0 R {catalogEntries} >>", "<< /Type /Pages /Kids [3 0 R] >>", "<< /Type /Page >>"
            }.Concat(objects).ToArray());
        }

        private static IToken Get(PdfDocument document, IToken token)
        {
            // Follows one level of indirection; a direct token comes back unchanged.
            return token is IndirectReferenceToken reference ? document.Structure.TokenScanner.Get(reference.Data).Data : token;
        }

        /// <summary>
        /// The keys and values of the /Names array of the catalog's embedded files tree.
        /// </summary>
        private static IToken[] EmbeddedFiles(PdfDocument document)
        {
            // Walks catalog /Names, then /EmbeddedFiles, then that node's /Names, resolving each
            // step because a node may be inline or a reference. The array alternates name and
            // specification, so index 0 is the first name and index 1 its value.
            document.Structure.Catalog.CatalogDictionary.TryGet(NameToken.Names, out var names);
            ((DictionaryToken)Get(document, names)).TryGet(NameToken.EmbeddedFiles, out var tree);
            ((DictionaryToken)Get(document, tree)).TryGet(NameToken.Names, out ArrayToken entries);
            return entries.Data.ToArray();
        }

        [Fact]
        public void AppendsObjectsAndAnEmbeddedFileToAFileWithATable()
        {
            var original = Create();
            var builder = new PdfIncrementalUpdateBuilder(PdfDocument.Open(original));
            var added = builder.AddObject(new StringToken("added"));
            // Page object 3 is replaced by a page dictionary that adds /Rotate 90.
            builder.ReplaceObject(new IndirectReference(3, 0), new DictionaryToken(new System.Collections.Generic.Dictionary<NameToken, IToken> { { NameToken.Type, NameToken.Create("Page") } }).With(NameToken.Create("Rotate"), new NumericToken(90)));
            builder.AddEmbeddedFile("a.txt", Encoding.ASCII.GetBytes("hello"), new EmbeddedFileOptions { Description = "greeting" });

            var output = builder.Build();
            // The update is append-only: the first original.Length bytes of the output equal the
            // input.
            Assert.Equal(original, output.Take(original.Length));

            var document = PdfDocument.Open(output);
            // A file with a classic table gets another classic table for its update.
            Assert.Equal(new[] { CrossReferenceType.Table, CrossReferenceType.Table }, document.Structure.CrossReferenceTable.Parts.Select(x => x.Type));
            Assert.Equal("added", ((StringToken)Get(document, added)).Data);
            Assert.True(((DictionaryToken)Get(document, new IndirectReferenceToken(new IndirectReference(3, 0)))).ContainsKey(NameToken.Create("Rotate")));

            var files = EmbeddedFiles(document);
            Assert.Equal("a.txt", ((StringToken)files[0]).Data);
            var specification = (DictionaryToken)Get(document, files[1]);
            Assert.Equal("greeting", ((StringToken)Get(document, specification.Data["Desc"])).Data);
            // Without a Relationship option, the specification carries no /AFRelationship.
            Assert.False(specification.ContainsKey(NameToken.AfRelationship));
            specification.TryGet(NameToken.Ef, out DictionaryToken embedded);
            // /EF's /F entry is the embedded stream, and decoding it returns the bytes passed in.
            var stream = (StreamToken)Get(document, embedded.Data["F"]);
            Assert.Equal("hello", Encoding.ASCII.GetString(PdfExtensions.Decode(stream, document.Structure.FilterProvider, document.Structure.TokenScanner).Span));
        }

        [Fact]
        public void AppendsACrossReferenceStreamAfterOne()
        {
            var original = TestPdf.Data("objectstreams.pdf");
            var builder = new PdfIncrementalUpdateBuilder(PdfDocument.Open(original));
            // Mixes a real, a boolean, null and a UTF-16 string holding parentheses, a backslash
            // and a CR, all of which must survive writing and reparsing.
            var added = builder.AddObject(new ArrayToken(new IToken[] { new NumericToken(1.5), BooleanToken.True, NullToken.Instance, new StringToken("é(\\)\r", true) }));
            // The hex digits 41 42 43 read back as ABC.
            builder.ReplaceObject(new IndirectReference(5, 0), new HexToken("414243".AsSpan()));
            var output = new MemoryStream();
            builder.Build(output);

            var document = PdfDocument.Open(output.ToArray());
            Assert.Equal(original, output.ToArray().Take(original.Length));
            // An original with a cross-reference stream gets a stream for its update too.
            Assert.Equal(new[] { CrossReferenceType.Stream, CrossReferenceType.Stream }, document.Structure.CrossReferenceTable.Parts.Select(x => x.Type));
            var array = ((ArrayToken)Get(document, added)).Data;
            Assert.Equal((1.5, true, NullToken.Instance), (((NumericToken)array[0]).Data, ((BooleanToken)array[1]).Data, array[2]));
            Assert.Equal(("é(\\)\r", true), (((StringToken)array[3]).Data, ((StringToken)array[3]).IsUtf16));
            Assert.Equal("ABC", ((HexToken)document.Structure.TokenScanner.Get(new IndirectReference(5, 0)).Data).Data);
        }

        [Fact]
        public void RemovesEmbeddedFilesAndKeepsTheKeyOfOneAddedAgain()
        {
            // Object 4 is the tree: a.txt maps to object 5, and a UTF-16BE hex key, FE FF then
            // b.txt, maps to object 6. Both specifications share stream object 7.
            var document = PdfDocument.Open(Create("/Names << /EmbeddedFiles 4 0 R >>", "",
                "<< /Names [(a.txt) 5 0 R <FEFF0062002E007400780074> 6 0 R] >>",
                "<< /Type /Filespec /F (a.txt) /EF << /F 7 0 R >> >>",
                "<< /EF << /F 7 0 R >> >>",
                TestPdf.Stream("/Type /EmbeddedFile", new byte[1])));
            var builder = new PdfIncrementalUpdateBuilder(document);

            Assert.True(builder.RemoveEmbeddedFile("a.txt"));
            // The hex key matches b.txt, so names are compared after decoding.
            Assert.True(builder.RemoveEmbeddedFile("b.txt"));
            // An absent name returns false.
            Assert.False(builder.RemoveEmbeddedFile("c.txt"));
            // A name removed through this builder may be added again.
            builder.AddEmbeddedFile("b.txt", new byte[2]);

            var updated = PdfDocument.Open(builder.Build());
            var files = EmbeddedFiles(updated);
            // One name and specification pair remains, the re-added b.txt.
            Assert.Equal(2, files.Length);
            // The re-added entry keeps the original hex key bytes.
            Assert.Equal("FEFF0062002E007400780074", Convert.ToHexString(((HexToken)files[0]).Bytes));
            // The removed specifications 5 and 6 are rewritten as null objects.
            Assert.Equal(NullToken.Instance, updated.Structure.TokenScanner.Get(new IndirectReference(5, 0)).Data);
            Assert.Equal(NullToken.Instance, updated.Structure.TokenScanner.Get(new IndirectReference(6, 0)).Data);
        }

        [Fact]
        public void WritesAssociatedFilesForPdfA3AndRefusesPdfA2()
        {
            // Builds a file whose catalog /Metadata is object 4, an XMP stream whose pdfaid:part
            // element holds the given part number.
            static byte[] WithPart(int part) => Create("/Metadata 4 0 R", "", TestPdf.Stream("/Type /Metadata /Subtype /XML",
                Encoding.ASCII.GetBytes($"<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><pdfaid:part xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">{part}</pdfaid:part></x:xmpmeta>")));

            var builder = new PdfIncrementalUpdateBuilder(PdfDocument.Open(WithPart(3)));
            builder.AddEmbeddedFile("data.xml", new byte[3], new EmbeddedFileOptions { Relationship = AssociatedFileRelationship.Data });
            var document = PdfDocument.Open(builder.Build());

            var specification = EmbeddedFiles(document)[1];
            document.Structure.Catalog.CatalogDictionary.TryGet(NameToken.Af, out ArrayToken associated);
            // /AF holds exactly one reference, the same one the name tree gives for the file, and
            // the specification carries the Data relationship.
            Assert.Equal(((IndirectReferenceToken)specification).Data, ((IndirectReferenceToken)Assert.Single(associated.Data)).Data);
            Assert.Equal(NameToken.Create("Data"), ((DictionaryToken)Get(document, specification)).Data["AFRelationship"]);

            builder = new PdfIncrementalUpdateBuilder(PdfDocument.Open(WithPart(2)));
            builder.AddEmbeddedFile("data.xml", new byte[3]);
            // With part 2, adding the file succeeds, but Build throws.
            Assert.Throws<NotSupportedException>(() => builder.Build());
        }

        [Fact]
        public void RefusesWhatItCannotUpdate()
        {
            // A trailer with /Encrypt makes the constructor throw.
            Assert.Throws<NotSupportedException>(() => new PdfIncrementalUpdateBuilder(PdfDocument.Open(Create("", "/Encrypt << /Filter /Standard >>"))));

            // The existing tree is inline and maps old.txt to null.
            var builder = new PdfIncrementalUpdateBuilder(PdfDocument.Open(Create("/Names << /EmbeddedFiles << /Names [(old.txt) null] >> >>")));
            builder.AddEmbeddedFile("a.txt", new byte[1]);
            Assert.Throws<ArgumentException>(() => builder.AddEmbeddedFile("a.txt", new byte[1]));
            // A name already in the tree is refused even though its value is null.
            Assert.Throws<ArgumentException>(() => builder.AddEmbeddedFile("old.txt", new byte[1]));
            Assert.Throws<ArgumentException>(() => builder.AddEmbeddedFile("", new byte[1]));
            // Replacing object 9 throws because the file has only objects 1 to 3.
            Assert.Throws<ArgumentException>(() => builder.ReplaceObject(new IndirectReference(9, 0), NullToken.Instance));
        }

        [Fact]
        public void FindsTheObjectsOfABrokenFileAndRefusesToUpdateIt()
        {
            var file = Create();
            // Latin-1 maps each byte to one char, so string indices equal byte offsets and the cut
            // bytes match the original.
            var text = Encoding.Latin1.GetString(file);
            // Keeps everything before the last startxref and points it at offset 5, inside the
            // header line.
            var wrongStartxref = Encoding.Latin1.GetBytes(text.Substring(0, text.LastIndexOf("startxref")) + "startxref\n5\n%%EOF");
            // Cuts at the first "xref", the start of the table, dropping the table, trailer and
            // startxref. No earlier object contains that text.
            var noTrailer = Encoding.Latin1.GetBytes(text.Substring(0, text.IndexOf("xref")));

            foreach (var broken in new[] { wrongStartxref, noTrailer })
            {
                var document = PdfDocument.Open(broken);
                // Both files are read by scanning for objects, and their single page is still
                // found.
                Assert.True(document.Structure.CrossReferenceTable.IsBruteForced);
                Assert.Equal(1, document.NumberOfPages);
                // The builder refuses a brute-forced cross-reference table.
                Assert.Throws<NotSupportedException>(() => new PdfIncrementalUpdateBuilder(document));
            }
        }
    }
}
