/*
 * Appends an incremental update to an existing PDF. The original bytes are copied unchanged, and
 * then new or replacement objects are written, followed by a new cross-reference section and a
 * trailer that links back through Prev. Callers queue changes with AddObject, ReplaceObject,
 * AddEmbeddedFile and RemoveEmbeddedFile, and nothing is written until Build. At build time,
 * embedded-file changes are applied to a copy of the pending objects: the EmbeddedFiles name tree
 * is rewritten as one flat node, removed file specifications that are no longer reachable become
 * null objects, and for PDF/A-3 the catalog's AF array is updated. Every object lookup checks the
 * pending objects first and then falls back to the parsed document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.CrossReference;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;
namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// Writes incremental updates to a parsed <see cref="PdfDocument"/>.
    /// </summary>
    public sealed class PdfIncrementalUpdateBuilder
    {
        /// <summary>
        /// The parsed source. Its InputBytes are copied verbatim ahead of the update, and its
        /// structure supplies the original objects for lookups.
        /// </summary>
        private readonly PdfDocument document;

        /// <summary>
        /// Next object number handed out by AddObject. It only grows. Build numbers embedded-file
        /// objects from this value without advancing it, so repeated builds give those objects the
        /// same numbers.
        /// </summary>
        private long nextObjectNumber;

        /// <summary>
        /// Pending objects keyed by reference, covering both new objects and replacements of
        /// existing ones; a later write to the same key replaces the earlier one. Every entry is
        /// written into the update and takes precedence over the document's copy in GetObject.
        /// </summary>
        private readonly Dictionary<IndirectReference, IToken> objects = new Dictionary<IndirectReference, IToken>();

        /// <summary>
        /// Embedded files queued for addition. Their stream and file specification objects are only
        /// numbered and created in WithEmbeddedFiles, so removing a queued file before Build leaves
        /// no trace.
        /// </summary>
        private readonly List<(StringToken Name, StreamToken Content, string Description, AssociatedFileRelationship Relationship)> embeddedFiles = new List<(StringToken, StreamToken, string, AssociatedFileRelationship)>();

        /// <summary>
        /// Names of existing embedded files to drop from the document's name tree at build time.
        /// They are matched against tree keys through EmbeddedFileFactory.HasName.
        /// </summary>
        private readonly List<StringToken> removedEmbeddedFiles = new List<StringToken>();

        public PdfIncrementalUpdateBuilder(PdfDocument document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));

            if (document.IsEncrypted)
            {
                throw new NotSupportedException("Incremental updates of encrypted documents are not supported.");
            }

            var structure = document.Structure;
            if (structure.CrossReferenceTable.IsBruteForced)
            {
                throw new NotSupportedException("Incremental updates are not supported for documents whose cross-reference was found by a brute-force search.");
            }

            // The starting number is the largest of the first cross-reference part's Size, the
            // trailer's Size, and one past the highest listed object number, so new objects never
            // collide with listed ones.
            var declaredSize = structure.CrossReferenceTable.Parts[0].Dictionary.TryGet(NameToken.Size, out NumericToken sizeToken)
                ? sizeToken.Long
                : 0L;
            var highestObjectNumber = structure.CrossReferenceTable.ObjectOffsets.Keys
                .Max(x => (long?)x.ObjectNumber)
                .GetValueOrDefault();

            // Example: part Size 40, trailer Size 38 and highest object 41 give max(40, 38, 42) =
            // 42.
            nextObjectNumber = Math.Max(Math.Max(declaredSize, structure.Trailer.Size), highestObjectNumber + 1);
        }

        public IndirectReferenceToken AddObject(IToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            // New objects always get generation 0 and consecutive numbers in call order.
            var reference = new IndirectReference(nextObjectNumber++, 0);
            objects[reference] = token;
            return new IndirectReferenceToken(reference);
        }

        public void ReplaceObject(IndirectReference reference, IToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            // Only references that are already pending or listed in the original cross-reference
            // can be replaced; new numbers must come from AddObject.
            if (!objects.ContainsKey(reference) && !document.Structure.CrossReferenceTable.ObjectOffsets.ContainsKey(reference))
            {
                throw new ArgumentException($"The document does not contain the object {reference}.", nameof(reference));
            }

            objects[reference] = token;
        }

        public void AddEmbeddedFile(string name, ReadOnlyMemory<byte> bytes)
        {
            AddEmbeddedFile(name, bytes, new EmbeddedFileOptions());
        }

        public void AddEmbeddedFile(string name, ReadOnlyMemory<byte> bytes, EmbeddedFileOptions options)
        {
            EmbeddedFileFactory.Validate(name, options);

            // Names are compared by exact string against queued additions. DocumentHasEmbeddedFile
            // ignores names already queued for removal, so a file can be removed and then added
            // again under the same name.
            if (embeddedFiles.Any(x => x.Name.Data == name))
            {
                throw new ArgumentException("An embedded file named '" + name + "' was already added.", nameof(name));
            }

            if (DocumentHasEmbeddedFile(name))
            {
                throw new ArgumentException("The document already has an embedded file named '" + name + "'.", nameof(name));
            }

            // The content stream is built now; object numbers are assigned later, during Build.
            embeddedFiles.Add((new StringToken(name), EmbeddedFileFactory.CreateStream(bytes, options), options.Description, options.Relationship));
        }

        public bool RemoveEmbeddedFile(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Cancelling a queued addition needs no removal record, because AddEmbeddedFile only
            // accepts names the document lacks or has already had removed.
            var index = embeddedFiles.FindIndex(x => x.Name.Data == name);
            if (index >= 0)
            {
                embeddedFiles.RemoveAt(index);
                return true;
            }

            // Returns false when the name is neither queued nor present. This includes a second
            // removal of the same name, since DocumentHasEmbeddedFile then ignores it.
            if (!DocumentHasEmbeddedFile(name))
            {
                return false;
            }

            removedEmbeddedFiles.Add(new StringToken(name));
            return true;
        }

        public byte[] Build()
        {
            using (var stream = new MemoryStream())
            {
                Build(stream);
                return stream.ToArray();
            }
        }

        public void Build(Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            // Embedded-file changes are materialised into a copy of the pending objects only when
            // any are queued; otherwise the pending objects are written as they are.
            var state = embeddedFiles.Count > 0 || removedEmbeddedFiles.Count > 0 ? WithEmbeddedFiles() : objects;
            // Size must also cover the numbers WithEmbeddedFiles used beyond nextObjectNumber.
            // Example: next number 50 and one added file (objects 50 and 51) give 52.
            var size = Math.Max(nextObjectNumber, state.Keys.Max(x => (long?)(x.ObjectNumber + 1)).GetValueOrDefault());

            var input = document.InputBytes;
            // The original bytes are copied from the start unchanged, so every old offset stays
            // valid, and each new offset is input.Length plus the position within the update
            // buffer.
            input.Seek(0);
            var buffer = new byte[81920];
            int read;
            while ((read = input.Read(buffer)) > 0)
            {
                output.Write(buffer, 0, read);
            }

            using (var update = new MemoryStream())
            {
                // A newline separates the update from the original end of the file.
                OperationWriteHelper.WriteNewLine(update);

                var offsets = new Dictionary<IndirectReference, long>();
                // Objects are written in ascending object number, and each offset is recorded
                // before writing so the cross-reference points at the object's start.
                foreach (var pair in state.OrderBy(x => x.Key.ObjectNumber))
                {
                    var offset = input.Length + update.Position;
                    offsets[pair.Key] = offset;
                    TokenWriter.Instance.WriteToken(new ObjectToken(XrefLocation.File(offset), pair.Key, pair.Value), update);
                }

                // The new section uses the same format as the first part in the document's
                // cross-reference list, either a stream or a classic table, and its trailer links
                // to that part through Prev.
                var previous = document.Structure.CrossReferenceTable.Parts[0];
                if (previous.Type == CrossReferenceType.Stream)
                {
                    // input.Length is the base offset because the update buffer is appended after
                    // the original bytes.
                    WriteCrossReferenceStream(update, input.Length, offsets, previous, size);
                }
                else
                {
                    var trailer = CreateTrailer(previous, size);
                    TokenWriter.Instance.WriteCrossReferenceTable(offsets, new DictionaryToken(trailer), update, input.Length);
                }

                // The update is built fully in memory first; if building it throws, output holds
                // only the copied original bytes.
                update.WriteTo(output);
            }
        }

        private Dictionary<IndirectReference, IToken> WithEmbeddedFiles()
        {
            // Works on a copy, so the queued state is never altered and Build can run repeatedly.
            // The catalog is resolved through this copy, so a catalog replaced through
            // ReplaceObject is the one edited.
            var result = new Dictionary<IndirectReference, IToken>(objects);
            var root = document.Structure.Trailer.Root;

            if (!(Resolve(new IndirectReferenceToken(root), result) is DictionaryToken catalog))
            {
                throw new InvalidOperationException("The catalog of the document is not a dictionary.");
            }

            // A PDF/A part other than 3 is rejected; a document with no readable part is treated
            // as not PDF/A.
            var pdfAPart = GetPdfAPart(catalog, result);
            if (pdfAPart.HasValue && pdfAPart != 3)
            {
                throw new NotSupportedException($"Embedded files are only supported for PDF/A-3, not for PDF/A-{pdfAPart}.");
            }

            var isPdfA3 = pdfAPart == 3;

            var added = new List<(StringToken Name, IndirectReferenceToken FileSpecification)>();
            // Each file takes two consecutive numbers, stream first and file specification second.
            // Example: starting at 50, the first file uses 50 and 51 and the next uses 52 and 53.
            var number = nextObjectNumber;
            foreach (var file in embeddedFiles)
            {
                var streamReference = new IndirectReferenceToken(new IndirectReference(number++, 0));
                var specificationReference = new IndirectReferenceToken(new IndirectReference(number++, 0));

                var specification = EmbeddedFileFactory.CreateFileSpecification(file.Name, streamReference, file.Description);
                if (isPdfA3)
                {
                    specification[NameToken.AfRelationship] = EmbeddedFileFactory.GetRelationship(file.Relationship);
                }

                result[streamReference.Data] = file.Content;
                result[specificationReference.Data] = new DictionaryToken(specification);
                added.Add((file.Name, specificationReference));
            }

            // WithNameTree may overwrite the tree or the Names dictionary as its own indirect
            // object and return the same catalog; only a newly returned catalog needs storing at
            // the root reference.
            var updated = WithNameTree(catalog, result, added, out var removedValues);
            if (!ReferenceEquals(updated, catalog))
            {
                result[root] = updated;
            }

            // Runs after the rewritten name tree is in result, so the dropped entries no longer
            // keep their file specifications reachable.
            var deleted = DeleteUnreferencedFileSpecifications(removedValues, result);
            // New file specifications are listed in the catalog's AF array only for PDF/A-3.
            var associated = isPdfA3
                ? added.Select(x => (IToken)x.FileSpecification).ToList()
                : new List<IToken>();

            // Receives the catalog already changed by WithNameTree, so both edits end up in a
            // single dictionary at the root.
            updated = WithAssociatedFiles(updated, result, deleted, associated);
            if (!ReferenceEquals(updated, catalog))
            {
                result[root] = updated;
            }

            return result;
        }

        /// <summary>
        /// Flattens the existing EmbeddedFiles tree, including any Kids, into one node holding a
        /// sorted Names array with the removed names taken out and the added files put in. The
        /// values of removed entries are handed back through removedValues for cleanup.
        /// </summary>
        private DictionaryToken WithNameTree(DictionaryToken catalog, Dictionary<IndirectReference, IToken> result, List<(StringToken Name, IndirectReferenceToken FileSpecification)> added, out List<IToken> removedValues)
        {
            catalog.Data.TryGetValue(NameToken.Names.Data, out var namesValue);
            var names = Resolve(namesValue, result) as DictionaryToken;

            IToken tree = null;
            names?.Data.TryGetValue(NameToken.EmbeddedFiles.Data, out tree);

            var entries = new List<(IToken Key, IToken Value)>();
            if (tree != null)
            {
                CollectEntries(tree, result, entries);
            }

            var removedEntries = entries.Where(x => IsRemoved(x.Key)).ToList();
            removedValues = removedEntries.Select(x => x.Value).ToList();
            entries.RemoveAll(x => IsRemoved(x.Key));

            // For each added file, reuses the key of a removed entry with the same name, keeping
            // that key's original string or hex encoding; the item is null when no removed key
            // matches. The list lines up index by index with added.
            var reusedKeys = added
                .Select(x => removedEntries
                    .Select(y => y.Key)
                    .FirstOrDefault(y => (y is StringToken || y is HexToken) && EmbeddedFileFactory.HasName(y, x.Name)))
                .ToList();

            var keys = entries.Select(x => x.Key).Concat(reusedKeys.OfType<IToken>()).ToList();
            // New keys are written as UTF-16 only when every key staying in the tree is UTF-16, so
            // the tree keeps one encoding; an empty tree gets plain string keys.
            var useUtf16 = keys.Count > 0 && keys.All(EmbeddedFileFactory.IsUtf16);

            for (var i = 0; i < added.Count; i++)
            {
                var key = reusedKeys[i] ?? (useUtf16 ? EmbeddedFileFactory.ToUtf16(added[i].Name) : added[i].Name);
                entries.Add((key, added[i].FileSpecification));
            }

            DictionaryToken updatedNames;
            // With no entries left, the EmbeddedFiles key is dropped instead of writing an empty
            // tree.
            if (entries.Count == 0)
            {
                updatedNames = (names ?? DictionaryToken.Empty).Without(NameToken.EmbeddedFiles);
            }
            else
            {
                // A name tree's Names array is kept sorted by key; the order comes from
                // EmbeddedFileFactory.CompareKeys.
                var sorted = entries.OrderBy(x => x.Key, Comparer<IToken>.Create(EmbeddedFileFactory.CompareKeys));
                var embeddedFilesTree = new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.Names, new ArrayToken(sorted.SelectMany(x => new[] { x.Key, x.Value }).ToArray()) }
                });

                // When the tree root is an indirect dictionary, it is replaced in place, leaving
                // both the Names dictionary and the catalog unchanged.
                if (tree is IndirectReferenceToken treeReference && Resolve(tree, result) is DictionaryToken)
                {
                    result[treeReference.Data] = embeddedFilesTree;
                    return catalog;
                }

                updatedNames = (names ?? DictionaryToken.Empty).With(NameToken.EmbeddedFiles, embeddedFilesTree);
            }

            // An indirect Names dictionary is likewise replaced as its own object.
            if (namesValue is IndirectReferenceToken namesReference && names != null)
            {
                result[namesReference.Data] = updatedNames;
                return catalog;
            }

            // A direct Names dictionary left empty is removed from the catalog entirely.
            return updatedNames.Data.Count != 0
                ? catalog.With(NameToken.Names, updatedNames)
                : catalog.Without(NameToken.Names);
        }

        /// <summary>
        /// Candidates are removed values that are indirect references to file specifications. A
        /// depth-first walk from the catalog and the Info entry strikes out any candidate still
        /// referenced elsewhere. The remaining candidates are overwritten with null objects and
        /// returned, so WithAssociatedFiles can drop them from AF.
        /// </summary>
        private HashSet<IndirectReference> DeleteUnreferencedFileSpecifications(List<IToken> removedValues, Dictionary<IndirectReference, IToken> result)
        {
            var candidates = new HashSet<IndirectReference>(removedValues
                .OfType<IndirectReferenceToken>()
                .Where(x => IsFileSpecification(Resolve(x, result)))
                .Select(x => x.Data));

            if (candidates.Count == 0)
            {
                return candidates;
            }

            var root = document.Structure.Trailer.Root;
            var visited = new HashSet<IndirectReference>();
            var stack = new Stack<IToken>();
            stack.Push(new IndirectReferenceToken(root));
            if (document.Structure.Trailer.Info != null)
            {
                stack.Push(document.Structure.Trailer.Info);
            }

            // The walk stops early once no candidate remains.
            while (stack.Count > 0 && candidates.Count > 0)
            {
                var token = stack.Pop();

                if (token is IndirectReferenceToken reference)
                {
                    // A candidate reached here is still in use, so it is taken off the list and
                    // not walked into. Other references are followed only once, which ends cycles.
                    if (candidates.Remove(reference.Data) || !visited.Add(reference.Data))
                    {
                        continue;
                    }

                    token = GetObject(reference.Data, result);
                    // The catalog is walked without its AF array, since AF is rewritten afterwards
                    // and would otherwise keep every removed specification alive.
                    if (reference.Data.Equals(root) && token is DictionaryToken catalog)
                    {
                        token = catalog.Without(NameToken.Af);
                    }
                }

                switch (token)
                {
                    case ArrayToken array:
                        foreach (var item in array.Data)
                        {
                            stack.Push(item);
                        }
                        break;
                    case DictionaryToken dictionary:
                        foreach (var value in dictionary.Data.Values)
                        {
                            stack.Push(value);
                        }
                        break;
                    // Only a stream's dictionary is searched, not its content.
                    case StreamToken stream:
                        stack.Push(stream.StreamDictionary);
                        break;
                }
            }

            foreach (var unreferenced in candidates)
            {
                // Each deleted specification becomes a null object in the update.
                result[unreferenced] = NullToken.Instance;
            }

            return candidates;
        }

        /// <summary>
        /// Drops AF entries that reference deleted specifications and appends the added ones. When
        /// the array would stay the same, the catalog is returned unchanged.
        /// </summary>
        private DictionaryToken WithAssociatedFiles(DictionaryToken catalog, Dictionary<IndirectReference, IToken> result, HashSet<IndirectReference> deleted, List<IToken> added)
        {
            if (deleted.Count == 0 && added.Count == 0)
            {
                return catalog;
            }

            catalog.Data.TryGetValue(NameToken.Af.Data, out var associatedValue);
            var associatedFiles = Resolve(associatedValue, result) as ArrayToken;

            // Direct entries are always kept; only indirect references found in deleted are
            // dropped.
            var kept = (associatedFiles?.Data ?? Array.Empty<IToken>())
                .Where(x => !(x is IndirectReferenceToken reference) || !deleted.Contains(reference.Data))
                .ToList();

            // Here kept being as long as the original array means nothing was dropped.
            if (added.Count == 0 && kept.Count == (associatedFiles?.Length ?? 0))
            {
                return catalog;
            }

            var updated = kept.Concat(added).ToArray();
            // An empty result removes AF from the catalog.
            if (updated.Length == 0)
            {
                return catalog.Without(NameToken.Af);
            }

            // An indirect AF array is replaced as its own object, leaving the catalog untouched.
            if (associatedValue is IndirectReferenceToken associatedReference && associatedFiles != null)
            {
                result[associatedReference.Data] = new ArrayToken(updated);
                return catalog;
            }

            return catalog.With(NameToken.Af, new ArrayToken(updated));
        }

        private static bool IsFileSpecification(IToken token)
        {
            // A dictionary counts as a file specification if its Type is Filespec or it has an EF
            // entry.
            return token is DictionaryToken dictionary
                && (dictionary.TryGet(NameToken.Type, out NameToken type) && type.Equals(NameToken.Filespec)
                    || dictionary.ContainsKey(NameToken.Ef));
        }

        /// <summary>
        /// Reads the PDF/A part number from the catalog's XMP metadata stream, as a part element or
        /// attribute in the PDF/A identification namespace. Returns null when there is no metadata
        /// stream, when decoding or XML parsing fails, or when no part parses as a number.
        /// </summary>
        private int? GetPdfAPart(DictionaryToken catalog, IReadOnlyDictionary<IndirectReference, IToken> state)
        {
            if (!catalog.Data.TryGetValue(NameToken.Metadata.Data, out var metadataValue)
                || !(Resolve(metadataValue, state) is StreamToken metadata))
            {
                return null;
            }

            XDocument xml;
            try
            {
                using (var stream = MemoryHelper.AsReadOnlyMemoryStream(PdfExtensions.Decode(metadata, document.Structure.FilterProvider, document.Structure.TokenScanner)))
                {
                    // DTDs are ignored and there is no resolver, so parsing loads no external
                    // content.
                    var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Ignore,
                        XmlResolver = null
                    };

                    using (var reader = XmlReader.Create(stream, settings))
                    {
                        xml = XDocument.Load(reader);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            XNamespace pdfAIdentification = "http://www.aiim.org/pdfa/ns/id/";
            // Element values come before attribute values, and only the first match is used.
            var part = xml.Descendants(pdfAIdentification + "part").Select(x => x.Value)
                .Concat(xml.Descendants().Attributes(pdfAIdentification + "part").Select(x => x.Value))
                .FirstOrDefault()?.Trim();

            // NumberStyles.None accepts digits only, so a sign or inner space gives null; outer
            // spaces were already trimmed.
            if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                return null;
            }

            return number;
        }

        private bool IsRemoved(IToken key)
        {
            return removedEmbeddedFiles.Any(x => EmbeddedFileFactory.HasName(key, x));
        }

        /// <summary>
        /// Answers false for a name already queued for removal. Otherwise it searches the
        /// document's tree, seeing pending replacement objects first.
        /// </summary>
        private bool DocumentHasEmbeddedFile(string name)
        {
            var key = new StringToken(name);
            return removedEmbeddedFiles.All(x => x.Data != name)
                && GetEmbeddedFilesOfDocument(objects).Any(x => EmbeddedFileFactory.HasName(x.Key, key));
        }

        /// <summary>
        /// Returns the flattened entries of the document's EmbeddedFiles name tree. The list is
        /// empty if the catalog, its Names dictionary or the tree is missing.
        /// </summary>
        private List<(IToken Key, IToken Value)> GetEmbeddedFilesOfDocument(IReadOnlyDictionary<IndirectReference, IToken> state)
        {
            var entries = new List<(IToken Key, IToken Value)>();

            if (Resolve(new IndirectReferenceToken(document.Structure.Trailer.Root), state) is DictionaryToken catalog
                && catalog.Data.TryGetValue(NameToken.Names.Data, out var namesValue))
            {
                if (Resolve(namesValue, state) is DictionaryToken names
                    && names.Data.TryGetValue(NameToken.EmbeddedFiles.Data, out var tree))
                {
                    CollectEntries(tree, state, entries);
                }
            }

            return entries;
        }

        /// <summary>
        /// Depth-first walk. Kids are pushed in reverse so the leftmost kid is processed first and
        /// entries come out in tree order. Each indirect node is visited once, so shared or cyclic
        /// kids cannot loop.
        /// </summary>
        private void CollectEntries(IToken tree, IReadOnlyDictionary<IndirectReference, IToken> state, List<(IToken Key, IToken Value)> entries)
        {
            var visited = new HashSet<IndirectReference>();
            var stack = new Stack<IToken>();
            stack.Push(tree);

            while (stack.Count > 0)
            {
                var token = stack.Pop();

                if (token is IndirectReferenceToken reference && !visited.Add(reference.Data))
                {
                    continue;
                }

                if (!(Resolve(token, state) is DictionaryToken node))
                {
                    continue;
                }

                if (node.Data.TryGetValue(NameToken.Names.Data, out var namesValue)
                    && Resolve(namesValue, state) is ArrayToken names)
                {
                    // Reads key and value pairs, skipping non-string keys and any trailing key
                    // that has no value.
                    for (var i = 0; i + 1 < names.Length; i += 2)
                    {
                        if (names[i] is IDataToken<string>)
                        {
                            entries.Add((names[i], names[i + 1]));
                        }
                    }
                }

                if (node.Data.TryGetValue(NameToken.Kids.Data, out var kidsValue)
                    && Resolve(kidsValue, state) is ArrayToken kids)
                {
                    for (var i = kids.Length - 1; i >= 0; i--)
                    {
                        stack.Push(kids[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Follows a chain of references until it reaches a non-reference; a cycle yields null.
        /// Direct tokens are returned as they are.
        /// </summary>
        private IToken Resolve(IToken token, IReadOnlyDictionary<IndirectReference, IToken> state)
        {
            var visited = new HashSet<IndirectReference>();
            while (token is IndirectReferenceToken reference && visited.Add(reference.Data))
            {
                token = GetObject(reference.Data, state);
            }

            return token is IndirectReferenceToken ? null : token;
        }

        private IToken GetObject(IndirectReference reference, IReadOnlyDictionary<IndirectReference, IToken> state)
        {
            // Pending state comes first, then the root maps to the parsed catalog dictionary, then
            // the token scanner is used; format errors give null.
            if (state.TryGetValue(reference, out var token))
            {
                return token;
            }

            if (reference.Equals(document.Structure.Trailer.Root))
            {
                return document.Structure.Catalog.CatalogDictionary;
            }

            try
            {
                return document.Structure.TokenScanner.Get(reference)?.Data;
            }
            catch (PdfDocumentFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// The stream takes the object number passed in (Build passes size), so its dictionary's
        /// Size is that number plus one.
        /// </summary>
        private void WriteCrossReferenceStream(Stream update, long streamOffset, IReadOnlyDictionary<IndirectReference, long> offsets, CrossReferenceTablePart previous, long objectNumber)
        {
            var streamReference = new IndirectReference(objectNumber, 0);
            var streamPosition = streamOffset + update.Position;

            // Object 0 is the head of the free list with generation 65535, and the stream lists
            // itself as an in-use type 1 entry.
            var entries = new List<(long Number, byte Type, long Offset, long Generation)>
            {
                (0L, (byte)0, 0L, 65535L),
                (streamReference.ObjectNumber, (byte)1, streamPosition, 0L)
            };
            entries.AddRange(offsets.Select(x => (x.Key.ObjectNumber, (byte)1, x.Value, (long)x.Key.Generation)));
            entries.Sort((x, y) => x.Number.CompareTo(y.Number));

            // The type field takes one byte, and the offset and generation fields take as many
            // bytes as their largest value needs. Example: a largest offset of 70000 (0x011170)
            // needs 3 bytes and generation 65535 needs 2, so each row is 6 bytes.
            var widths = new[]
            {
                1,
                GetByteCount(entries.Max(x => x.Offset)),
                GetByteCount(entries.Max(x => x.Generation))
            };

            var data = new byte[entries.Count * widths.Sum()];
            var position = 0;
            foreach (var entry in entries)
            {
                data[position++] = entry.Type;
                position = WriteBigEndian(entry.Offset, widths[1], data, position);
                position = WriteBigEndian(entry.Generation, widths[2], data, position);
            }

            // Index lists runs of consecutive object numbers as start and count pairs. Example:
            // numbers 0, 12, 13 and 14 give [0 1 12 3].
            var index = new List<IToken>();
            var start = 0;
            while (start < entries.Count)
            {
                var end = start + 1;
                while (end < entries.Count && entries[end].Number == entries[end - 1].Number + 1)
                {
                    end++;
                }

                index.Add(new NumericToken(entries[start].Number));
                index.Add(new NumericToken(end - start));
                start = end;
            }

            var compressed = DataCompressor.CompressBytes(data);

            var dictionary = CreateTrailer(previous, streamReference.ObjectNumber + 1);
            dictionary[NameToken.Type] = NameToken.Xref;
            dictionary[NameToken.Index] = new ArrayToken(index);
            dictionary[NameToken.W] = new ArrayToken(widths.Select(x => new NumericToken(x)).ToArray());
            dictionary[NameToken.Filter] = NameToken.FlateDecode;

            var stream = new StreamToken(new DictionaryToken(dictionary), compressed);
            TokenWriter.Instance.WriteToken(new ObjectToken(XrefLocation.File(streamPosition), streamReference, stream), update);

            // startxref gives the offset of the cross-reference stream object itself.
            OperationWriteHelper.WriteText(update, "startxref"u8, false);
            OperationWriteHelper.WriteNewLine(update);
            OperationWriteHelper.WriteText(update, streamPosition.ToString(CultureInfo.InvariantCulture), false);
            OperationWriteHelper.WriteNewLine(update);
            OperationWriteHelper.WriteText(update, "%%EOF"u8, false);
        }

        /// <summary>
        /// From a table trailer, every key is copied except Prev and XrefStm. From a stream
        /// dictionary, only Root and Info are copied, so stream-only keys are left out. Size and
        /// Prev are then set, with Prev pointing at previous.Offset.
        /// </summary>
        private Dictionary<NameToken, IToken> CreateTrailer(CrossReferenceTablePart previous, long size)
        {
            var trailer = new Dictionary<NameToken, IToken>();

            foreach (var pair in previous.Dictionary.Data)
            {
                var keep = previous.Type == CrossReferenceType.Table
                    ? pair.Key != NameToken.Prev.Data && pair.Key != NameToken.XrefStm.Data
                    : pair.Key == NameToken.Root.Data || pair.Key == NameToken.Info.Data;

                if (keep)
                {
                    trailer[NameToken.Create(pair.Key)] = pair.Value;
                }
            }

            trailer[NameToken.Size] = new NumericToken(size);
            trailer[NameToken.Prev] = new NumericToken(previous.Offset);

            // The second ID element is new: a GUID written as 32 hex digits. The first element
            // keeps the old first element when the existing ID has exactly two elements; otherwise
            // both elements are the new value.
            var newId = new HexToken(Guid.NewGuid().ToString("N").AsSpan());
            IToken originalId = newId;
            if (previous.Dictionary.TryGet(NameToken.Id, out ArrayToken id) && id.Length == 2)
            {
                originalId = id.Data[0];
            }

            trailer[NameToken.Id] = new ArrayToken(new[] { originalId, newId });

            return trailer;
        }

        /// <summary>
        /// Counts the bytes a value needs, with a minimum of one. Example: 255 gives 1 and 256
        /// gives 2; zero and negative values give 1.
        /// </summary>
        private static int GetByteCount(long value)
        {
            var count = 1;
            while ((value >>= 8) > 0)
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Writes the lowest width bytes of value, most significant first, and returns the position
        /// just after them.
        /// </summary>
        private static int WriteBigEndian(long value, int width, byte[] data, int position)
        {
            for (var i = width - 1; i >= 0; i--)
            {
                data[position++] = (byte)(value >> (8 * i));
            }

            return position;
        }
    }
}
