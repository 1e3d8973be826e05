/*
 * Parse first tries ParseSections, which finds the last startxref and reads each section along
 * /Prev. ReadSection handles both xref tables and cross-reference streams and reports every entry
 * through one callback, and that callback decides which entry wins for an object number. The
 * dictionaries of all sections are then merged into one trailer, newer keys overriding older ones.
 * If anything on that path throws, BruteForce instead scans the whole text for object headers and,
 * when no trailer with /Root can be read, builds one around a catalog it finds by loading objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokenization;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.CrossReference
{
    /// <summary>
    /// Reads the cross-reference sections of a file from startxref along the /Prev chain, or, when
    /// they cannot be read, finds the objects by scanning the file.
    /// </summary>
    internal static class CrossReferenceParser
    {
        /// <summary>
        /// Any exception type from the section path leads to brute force; an exception from
        /// BruteForce itself propagates to the caller.
        /// </summary>
        public static CrossReferenceTable Parse(ReadOnlyMemory<byte> bytes, out DictionaryToken trailer)
        {
            try
            {
                return ParseSections(bytes, out trailer);
            }
            catch (Exception)
            {
                return BruteForce(bytes, out trailer);
            }
        }

        private static CrossReferenceTable ParseSections(ReadOnlyMemory<byte> bytes, out DictionaryToken trailer)
        {
            // The last startxref is used, so after incremental updates the walk begins at the
            // newest section; the 9 skips the keyword's bytes to reach its offset.
            var startxref = bytes.Span.LastIndexOf("startxref"u8);
            if (startxref < 0 || !(new TokenParser(bytes, startxref + 9).ReadToken() is NumericToken first))
            {
                throw new PdfDocumentFormatException("The file has no startxref.");
            }

            var parts = new List<CrossReferenceTablePart>();
            var locations = new Dictionary<IndirectReference, XrefLocation>();
            // Object numbers already settled, used or free; entries for them from older sections
            // are ignored.
            var seen = new HashSet<long>();

            // An object number is taken from the newest section that lists it, used or free. A
            // section's free entries count once the section is read, with its /XRefStm stream if any.
            var free = new List<long>();
            // Example: the newest section marks 5 free and an older one lists 5 at offset 100.
            // Once the newest section is done, 5 is in seen, so the older entry is dropped and
            // object 5 gets no location. Generations play no part in this check.
            void Add(long number, int generation, XrefLocation? location)
            {
                if (!location.HasValue)
                {
                    free.Add(number);
                }
                else if (seen.Add(number))
                {
                    locations[new IndirectReference(number, generation)] = location.Value;
                }
            }

            // An offset reached twice ends the walk, so a /Prev that points back into the chain
            // cannot loop forever.
            var visited = new HashSet<long>();
            long? offset = first.Long;
            while (offset.HasValue && visited.Add(offset.Value))
            {
                var part = ReadSection(bytes, offset.Value, Add);
                parts.Add(part);

                // In a hybrid file the table's entries come first and the stream's fill the gaps.
                if (part.Type == CrossReferenceType.Table && part.Dictionary.TryGet(NameToken.XrefStm, out NumericToken stream))
                {
                    // The stream part is read before free entries are folded into seen, which is
                    // how it can fill numbers the table marks free; only the table's /Prev is
                    // followed.
                    parts.Add(ReadSection(bytes, stream.Long, Add));
                }

                seen.UnionWith(free);
                free.Clear();

                offset = part.Dictionary.TryGet(NameToken.Prev, out NumericToken previous) ? previous.Long : null;
            }

            // Going oldest to newest lets newer values overwrite older ones: /Size 10 in an older
            // section and 12 in a newer one gives 12. Keys found only in stream dictionaries, such
            // as /W, end up in the result too.
            var merged = new Dictionary<NameToken, IToken>();
            for (var i = parts.Count - 1; i >= 0; i--)
            {
                foreach (var pair in parts[i].Dictionary.Data)
                {
                    merged[NameToken.Create(pair.Key)] = pair.Value;
                }
            }

            trailer = new DictionaryToken(merged);
            return new CrossReferenceTable(parts, locations, false);
        }

        private static CrossReferenceTablePart ReadSection(ReadOnlyMemory<byte> bytes, long offset, Action<long, int, XrefLocation?> add)
        {
            var parser = new TokenParser(bytes, (int)offset);
            if (parser.ReadKeyword() == "xref")
            {
                while (true)
                {
                    // Each subsection header is checked for the trailer keyword first; if it is
                    // not that keyword, the parser rewinds and reads the start number and count.
                    var mark = parser.Position;
                    if (parser.ReadKeyword() == "trailer")
                    {
                        break;
                    }

                    parser.Position = mark;
                    var start = ReadNumber(parser);
                    var count = ReadNumber(parser);
                    for (var i = 0; i < count; i++)
                    {
                        var position = ReadNumber(parser);
                        var generation = (int)ReadNumber(parser);
                        var type = parser.ReadKeyword();
                        if (type != "n" && type != "f")
                        {
                            throw new PdfDocumentFormatException($"A cross-reference entry of type '{type}'.");
                        }

                        // A subsection "7 2" assigns its two entries to objects 7 and 8; an f
                        // entry passes null, which Add treats as free.
                        add(start + i, generation, type == "n" ? XrefLocation.File(position) : null);
                    }
                }

                var dictionary = parser.ReadToken() as DictionaryToken ?? throw new PdfDocumentFormatException("The trailer is not a dictionary.");
                return new CrossReferenceTablePart(dictionary, CrossReferenceType.Table, offset);
            }

            // Not a table, so the offset must hold an indirect object that is a /Type /XRef
            // stream; the scanner knows no object locations yet.
            parser.Position = (int)offset;
            var scanner = new PdfTokenScanner(bytes, new Dictionary<IndirectReference, XrefLocation>(), DefaultFilterProvider.Instance);
            if (!(parser.ReadObject(scanner).Data is StreamToken stream)
                || !stream.StreamDictionary.TryGet(NameToken.Type, out NameToken streamType)
                || !streamType.Equals(NameToken.Xref)
                || !stream.StreamDictionary.TryGet(NameToken.W, out ArrayToken widthsArray))
            {
                throw new PdfDocumentFormatException($"No cross-reference at offset {offset}.");
            }

            var streamDictionary = stream.StreamDictionary;
            var widths = widthsArray.Data.OfType<NumericToken>().Select(x => (int)x.Long).ToArray();
            // /Index holds (first number, count) pairs: [0 5 10 2] covers objects 0 to 4 and 10 to
            // 11. Without it, one run from 0 covers /Size objects, or none if /Size is absent.
            var index = streamDictionary.TryGet(NameToken.Index, out ArrayToken indexArray)
                ? indexArray.Data.OfType<NumericToken>().Select(x => x.Long).ToArray()
                : new[] { 0, streamDictionary.TryGet(NameToken.Size, out NumericToken size) ? size.Long : 0 };
            var data = stream.Decode(DefaultFilterProvider.Instance, scanner);
            if (widths.Length != 3)
            {
                throw new PdfDocumentFormatException("The /W of a cross-reference stream does not have three widths.");
            }

            // Row counts on across runs, because the rows of all runs are packed one after another
            // in the decoded data.
            var row = 0;
            for (var run = 0; run + 1 < index.Length; run += 2)
            {
                for (var i = 0; i < index[run + 1]; i++, row++)
                {
                    var fields = new long[3];
                    // With /W [1 2 1], each row takes 4 bytes, so row 3 starts at byte 12.
                    var position = row * widths.Sum();
                    for (var field = 0; field < 3; field++)
                    {
                        for (var b = 0; b < widths[field]; b++)
                        {
                            // Fields are big-endian: bytes 0x01 0x2C give 300. A width of 0 leaves
                            // the field at 0.
                            fields[field] = (fields[field] << 8) | data.Span[position++];
                        }
                    }

                    // A missing type field means type 1.
                    var type = widths[0] == 0 ? 1 : fields[0];
                    // Type 1 gives a file offset and a generation; type 2 gives the object
                    // stream's number and an index, with generation 0. Type 0 and any other type
                    // pass null and count as free.
                    add(index[run] + i, type == 1 ? (int)fields[2] : 0, type == 1 ? XrefLocation.File(fields[1])
                        : type == 2 ? XrefLocation.Stream(fields[1], (int)fields[2]) : null);
                }
            }

            return new CrossReferenceTablePart(streamDictionary, CrossReferenceType.Stream, offset);
        }

        private static long ReadNumber(TokenParser parser)
        {
            // A non-number here throws, which sends Parse to brute force.
            return parser.ReadToken() is NumericToken number ? number.Long : throw new PdfDocumentFormatException("A cross-reference table is malformed.");
        }

        /// <summary>
        /// Finds every <c>n g obj</c> in the file, a later one of the same object winning, and takes
        /// the last trailer, or else the catalog, as the trailer.
        /// </summary>
        private static CrossReferenceTable BruteForce(ReadOnlyMemory<byte> bytes, out DictionaryToken trailer)
        {
            // Latin1 maps each byte to one char, so a match's string index is also its byte offset
            // in the file.
            var text = Encoding.Latin1.GetString(bytes.Span);
            var locations = new Dictionary<IndirectReference, XrefLocation>();
            // The lookbehind makes the number start a digit run, so "12 0 obj" is not also read as
            // "2 0 obj". A digit run too large for long or int throws out of Parse.
            foreach (Match match in Regex.Matches(text, @"(?<![0-9])(\d+)\s+(\d+)\s+obj\b"))
            {
                locations[new IndirectReference(long.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value))] = XrefLocation.File(match.Index);
            }

            var scanner = new PdfTokenScanner(bytes, locations, DefaultFilterProvider.Instance);
            // The 7 skips the keyword to reach the dictionary after the last trailer.
            var trailerIndex = text.LastIndexOf("trailer", StringComparison.Ordinal);
            trailer = null;
            // A trailer that fails with a format error counts as absent; other exception types
            // propagate.
            try
            {
                trailer = trailerIndex < 0 ? null : new TokenParser(bytes, trailerIndex + 7).ReadToken() as DictionaryToken;
            }
            catch (PdfDocumentFormatException)
            {
            }

            // A trailer without /Root is replaced outright, not merged.
            if (trailer == null || !trailer.ContainsKey(NameToken.Root))
            {
                // Each found object is loaded to test its /Type; objects that fail to read are
                // simply not catalogs.
                var catalogs = locations.Keys.Where(x => IsCatalog(scanner, x)).ToList();
                if (catalogs.Count == 0)
                {
                    throw new PdfDocumentFormatException("The file has neither a readable cross-reference nor a catalog.");
                }

                // The last catalog in the map's enumeration is taken, and /Size is one past the
                // highest object number: objects up to 41 give 42.
                trailer = new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.Root, new IndirectReferenceToken(catalogs[catalogs.Count - 1]) },
                    { NameToken.Size, new NumericToken(locations.Keys.Max(x => x.ObjectNumber) + 1) }
                });
            }

            return new CrossReferenceTable(Array.Empty<CrossReferenceTablePart>(), locations, true);
        }

        private static bool IsCatalog(IPdfTokenScanner scanner, IndirectReference reference)
        {
            try
            {
                return scanner.Get(reference).Data is DictionaryToken dictionary
                    && dictionary.TryGet(NameToken.Type, out NameToken type) && type.Equals(NameToken.Catalog);
            }
            catch (PdfDocumentFormatException)
            {
                return false;
            }
        }
    }
}
