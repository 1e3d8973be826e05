/*
 * Resolves an indirect reference to its object, returning a cached result first. Otherwise the
 * cross-reference location says whether to parse the object at a file offset or to take it from an
 * object stream. Each object stream is decoded through the filter provider, its header is parsed,
 * and all the objects it contains are cached under the stream's number, so one stream serves every
 * object inside it. Parsing a stream object can call back into Get to resolve an indirect /Length,
 * and loading an object stream calls Get for the stream itself, so the two methods recurse through
 * each other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Tokenization.Scanner
{
    /// <summary>
    /// Reads objects at the locations the cross-reference gives, in the file or in object streams.
    /// </summary>
    internal sealed class PdfTokenScanner : IPdfTokenScanner
    {
        private readonly ReadOnlyMemory<byte> bytes;
        private readonly IReadOnlyDictionary<IndirectReference, XrefLocation> locations;
        private readonly ILookupFilterProvider filterProvider;
        // Concurrent, since artworks that share the scanner may be read from several threads.
        private readonly ConcurrentDictionary<IndirectReference, ObjectToken> objects = new ConcurrentDictionary<IndirectReference, ObjectToken>();
        /// <summary>
        /// Parsed contents of each object stream, keyed by the stream's object number and indexed
        /// by position.
        /// </summary>
        private readonly ConcurrentDictionary<long, IReadOnlyList<IToken>> objectStreams = new ConcurrentDictionary<long, IReadOnlyList<IToken>>();

        public PdfTokenScanner(ReadOnlyMemory<byte> bytes, IReadOnlyDictionary<IndirectReference, XrefLocation> locations, ILookupFilterProvider filterProvider)
        {
            this.bytes = bytes;
            this.locations = locations;
            this.filterProvider = filterProvider;
        }

        public ObjectToken Get(IndirectReference reference)
        {
            if (objects.TryGetValue(reference, out var result))
            {
                return result;
            }

            // An unlisted reference gives null rather than an error, leaving callers to treat the
            // object as missing.
            if (!locations.TryGetValue(reference, out var location))
            {
                return null;
            }

            if (location.IsInObjectStream)
            {
                // Here Value is the object number of the containing stream, and Index is the
                // object's position within that stream.
                var contents = GetObjectStream(location.Value);
                if (location.Index >= contents.Count)
                {
                    throw new PdfDocumentFormatException($"The object stream {location.Value} has no object at index {location.Index}.");
                }

                result = new ObjectToken(location, reference, contents[location.Index]);
            }
            else
            {
                result = new TokenParser(bytes, (int)location.Value).ReadObject(this);
                // The number and generation found at the offset must match the ones requested, so
                // a wrong offset fails rather than returning a different object.
                if (!result.Number.Equals(reference))
                {
                    throw new PdfDocumentFormatException($"Expected object {reference} at offset {location.Value}, found {result.Number}.");
                }
            }

            // If two threads parse the same object at once, the indexer just keeps whichever
            // result is stored last.
            objects[reference] = result;
            return result;
        }

        private IReadOnlyList<IToken> GetObjectStream(long number)
        {
            if (objectStreams.TryGetValue(number, out var contents))
            {
                return contents;
            }

            // Object streams are looked up with generation 0 and must carry /N, which sizes the
            // header read below, and /First.
            if (!(Get(new IndirectReference(number, 0))?.Data is StreamToken stream)
                || !stream.StreamDictionary.TryGet(NameToken.N, out NumericToken count)
                || !stream.StreamDictionary.TryGet(NameToken.First, out NumericToken first))
            {
                throw new PdfDocumentFormatException($"Object {number} is not an object stream.");
            }

            // The stream starts with pairs of object number and offset, the offsets counting from /First.
            var parser = new TokenParser(stream.Decode(filterProvider, this), 0);
            var offsets = new long[count.Long];
            for (var i = 0; i < offsets.Length; i++)
            {
                // The object number of each pair is read and discarded, so an object's index is
                // the order of its pair. Example: the header "12 0 15 20" with /First 40 puts
                // index 0 at 40 and index 1 at 60.
                if (!(parser.ReadToken() is NumericToken) || !(parser.ReadToken() is NumericToken offset))
                {
                    throw new PdfDocumentFormatException($"The header of object stream {number} is malformed.");
                }

                offsets[i] = offset.Long + first.Long;
            }

            var tokens = new IToken[offsets.Length];
            for (var i = 0; i < offsets.Length; i++)
            {
                // Each object is read by jumping to its absolute offset in the decoded data, so
                // the objects need not be stored in order.
                parser.Position = (int)offsets[i];
                tokens[i] = parser.ReadToken();
            }

            objectStreams[number] = tokens;
            return tokens;
        }
    }
}
