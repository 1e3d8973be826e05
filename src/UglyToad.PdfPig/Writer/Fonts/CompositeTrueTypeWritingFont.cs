/*
 * Embeds a TrueType font as a Type0 font with an Identity-H encoded CID descendant, giving each
 * distinct character a two-byte code in order of first use. AppendCharacterCode records characters
 * in two shared tables under a lock. WriteFont reads those tables to subset the font, then writes
 * the font file, CID set, descriptor, descendant font with widths, ToUnicode map and finally the
 * Type0 dictionary. All text must therefore be encoded before WriteFont runs. Widths and bounding
 * boxes come from the full font, through its Windows Unicode cmap.
 */
using System;
using System.Collections.Generic;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.TrueType;
using UglyToad.PdfPig.Fonts.TrueType.Parser;
using UglyToad.PdfPig.Fonts.TrueType.Subsetting;
using UglyToad.PdfPig.Fonts.TrueType.Tables;
using UglyToad.PdfPig.Fonts.TrueType.Tables.CMapSubTables;
using UglyToad.PdfPig.Tokenization;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Writer.Fonts
{
    /// <summary>
    /// A TrueType font which is embedded as a CIDFont type 2 with Identity-H encoding.
    /// The actually used part of the font is embedded in the document.
    /// </summary>
    internal sealed class CompositeTrueTypeWritingFont : IWritingFont
    {
        private readonly TrueTypeFont font;
        private readonly ReadOnlyMemory<byte> fontFileBytes;
        private readonly ICMapSubTable unicodeCMap;
        private readonly object mappingLock = new object();
        /// <summary>
        /// Maps each character to its code; codes start at 1, so code 0 is never handed out.
        /// </summary>
        private readonly Dictionary<char, ushort> characterCodes = new Dictionary<char, ushort>();
        /// <summary>
        /// Characters in code order, so index i holds the character whose code is i + 1; GetWidths
        /// and the subset encoding both read this order.
        /// </summary>
        private readonly List<char> characters = new List<char>();

        public string Name => font.Name;

        public bool HasWidths { get; } = true;

        public CompositeTrueTypeWritingFont(TrueTypeFont font, ReadOnlyMemory<byte> fontFileBytes)
        {
            this.font = font;
            this.fontFileBytes = fontFileBytes;
            // Every glyph lookup goes through this cmap, so a font without it is rejected here.
            this.unicodeCMap = font.WindowsUnicodeCMap ?? throw new InvalidFontFormatException("A composite font requires a Windows Unicode (platform 3, encoding 1) cmap subtable.");
        }

        public bool TryGetBoundingBox(char character, out PdfRectangle boundingBox)
        {
            boundingBox = default;
            // The lambda returns the glyph index unchanged because the index has already been
            // resolved through the cmap.
            return TryGetGlyphIndex(character, out int glyphIndex)
                   && font.TryGetBoundingBox(glyphIndex, _ => glyphIndex, out boundingBox);
        }

        public bool TryGetAdvanceWidth(char character, out double width)
        {
            width = 0;
            return TryGetGlyphIndex(character, out int glyphIndex)
                   && font.TryGetAdvanceWidth(glyphIndex, _ => glyphIndex, out width);
        }

        public TransformationMatrix GetFontMatrix()
        {
            var unitsPerEm = font.GetUnitsPerEm();
            // Scales glyph units to text space; for example, 2048 units per em gives 1/2048 on
            // both axes.
            return TransformationMatrix.FromValues(1.0 / unitsPerEm, 0, 0, 1.0 / unitsPerEm, 0, 0);
        }

        public void AppendCharacterCode(char character, List<byte> textBytes)
        {
            // The code is written big-endian in two bytes, as Identity-H expects; for example,
            // code 258 (0x0102) appends 0x01 and then 0x02.
            ushort code = GetCharacterCode(character);
            textBytes.Add((byte)(code >> 8));
            textBytes.Add((byte)code);
        }

        public IndirectReferenceToken WriteFont(IPdfStreamWriter writer, IndirectReferenceToken reservedIndirect = null)
        {
            // The subset holds only the characters encoded so far, so characters encoded after
            // this call are missing from the written font.
            byte[] subsetFontBytes = TrueTypeSubsetter.Subset(fontFileBytes.ToArray(), new TrueTypeSubsetEncoding(characters));

            var fontFileReference = writer.WriteToken(DataCompressor.CompressToStream(subsetFontBytes));

            // The subset is parsed back so the CID set matches its real glyph count; the loca
            // table has one more offset than there are glyphs, hence the minus one.
            var subsetFont = TrueTypeFontParser.Parse(new TrueTypeDataBytes(new MemoryInputBytes(subsetFontBytes)));

            var cidSetReference = writer.WriteToken(CreateCidSet(subsetFont.TableRegister.IndexToLocationTable.GlyphOffsets.Count - 1));

            // The six-letter tag followed by '+' marks the font as a subset, as in "ABCDEF+"
            // placed before the PostScript name.
            var postscriptName = NameToken.Create(GetSubsetTag() + font.TableRegister.NameTable.GetPostscriptName());

            var descriptorReference = writer.WriteToken(CreateFontDescriptor(postscriptName, fontFileReference, cidSetReference));

            // With CIDToGIDMap Identity each CID is read directly as a glyph index, so glyph i in
            // the subset has to be the glyph of the character whose code is i.
            var descendantFont = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Font },
                { NameToken.Subtype, NameToken.CidFontType2 },
                { NameToken.BaseFont, postscriptName },
                { NameToken.CidSystemInfo, new DictionaryToken(new Dictionary<NameToken, IToken>
                    {
                        { NameToken.Registry, new StringToken("Adobe") },
                        { NameToken.Ordering, new StringToken("Identity") },
                        { NameToken.Supplement, new NumericToken(0) }
                    })
                },
                { NameToken.FontDescriptor, descriptorReference },
                { NameToken.CidToGidMap, NameToken.Identity },
            };

            if (characters.Count > 0)
            {
                // W starts at CID 1 and gives one width per character in code order; when no
                // characters were encoded the entry is left out.
                descendantFont[NameToken.W] = new ArrayToken(
                    new IToken[] { new NumericToken(1), GetWidths() });
            }

            var descendantFontReference = writer.WriteToken(new DictionaryToken(descendantFont));

            // The ToUnicode map is built from the same character-to-code table, so extracted text
            // maps codes back to these characters.
            var toUnicodeReference = writer.WriteToken(DataCompressor.CompressToStream(
                ToUnicodeCMapBuilder.ConvertToCMapStream(characterCodes)));

            var fontToken = (IToken)new DictionaryToken(new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Font },
                { NameToken.Subtype, NameToken.Type0 },
                { NameToken.BaseFont, postscriptName },
                { NameToken.Encoding, NameToken.IdentityH },
                { NameToken.DescendantFonts, new ArrayToken(new IToken[] { descendantFontReference }) },
                { NameToken.ToUnicode, toUnicodeReference }
            });

            // A reserved reference lets other objects point to the font before it is written;
            // without one, the writer assigns a new reference.
            return reservedIndirect == null
                ? writer.WriteToken(fontToken)
                : writer.WriteToken(fontToken, reservedIndirect);
        }

        private bool TryGetGlyphIndex(char character, out int glyphIndex)
        {
            glyphIndex = unicodeCMap.CharacterCodeToGlyphIndex(character);
            // Glyph index 0 is the missing glyph, so it counts as not found.
            return glyphIndex != 0;
        }

        private ushort GetCharacterCode(char character)
        {
            lock (mappingLock)
            {
                if (characterCodes.TryGetValue(character, out ushort code))
                {
                    return code;
                }

                // Codes run from 1 to 65535, so the 65536th distinct character throws.
                if (characters.Count == ushort.MaxValue)
                {
                    throw new NotSupportedException(
                        $"Cannot support more than {ushort.MaxValue} separate characters in a composite font.");
                }

                code = (ushort)(characters.Count + 1);
                characters.Add(character);
                characterCodes[character] = code;
                return code;
            }
        }

        /// <summary>
        /// A deterministic subset tag based on the subset of characters.
        /// </summary>
        private string GetSubsetTag()
        {
            // The hash uses wrapping uint arithmetic over the characters in code order, so the
            // same characters encoded in the same order always give the same tag.
            uint hash = 17;
            foreach (char character in characters)
            {
                hash = (hash * 31) + character;
            }

            var tag = new char[6];
            for (int i = 0; i < 6; i++)
            {
                // Each pass takes the next base-26 digit of the hash as a letter from A to Z; for
                // example, hash 27 gives "BBAAAA".
                tag[i] = (char)('A' + (hash % 26));
                hash /= 26;
            }

            return new string(tag) + "+";
        }

        private ArrayToken GetWidths()
        {
            // Widths are scaled to PDF's 1000-unit glyph space; for example, an advance of 1024 at
            // 2048 units per em becomes 500.
            double scaling = 1000.0 / font.TableRegister.HeaderTable.UnitsPerEm;
            var tokens = new IToken[characters.Count];
            for (int i = 0; i < characters.Count; i++)
            {
                // A character with no glyph in the cmap gets width 0.
                TryGetAdvanceWidth(characters[i], out double width);
                tokens[i] = new NumericToken(Math.Round(width * scaling, 2));
            }

            return new ArrayToken(tokens);
        }

        private static StreamToken CreateCidSet(int glyphCount)
        {
            // One bit per glyph, most significant bit first, rounded up to whole bytes; for
            // example, 10 glyphs need 2 bytes, 0xFF and 0xC0.
            var bytes = new byte[(glyphCount + 7) / 8];
            for (int glyph = 0; glyph < glyphCount; glyph++)
            {
                bytes[glyph / 8] |= (byte)(0x80 >> (glyph % 8));
            }

            return DataCompressor.CompressToStream(bytes);
        }

        private DictionaryToken CreateFontDescriptor(NameToken fontName, IndirectReferenceToken fontFile, IndirectReferenceToken cidSet)
        {
            var os2Table = font.TableRegister.Os2Table
                           ?? throw new InvalidFontFormatException("Embedding TrueType font requires OS/2 table.");

            var postTable = font.TableRegister.PostScriptTable
                            ?? throw new InvalidFontFormatException("Embedding TrueType font requires post table.");

            var os2Version2Plus = os2Table as Os2Version2To4OpenTypeTable;
            var horizontalHeader = font.TableRegister.HorizontalHeaderTable;

            var bounds = font.TableRegister.HeaderTable.Bounds;

            double scaling = 1000.0 / font.TableRegister.HeaderTable.UnitsPerEm;

            NumericToken Scale(double value) => new NumericToken(Math.Round(value * scaling, 2));

            // Flags value 4 sets the Symbolic bit. CapHeight falls back to the hhea ascent when
            // the OS/2 table is older than version 2. StemV is estimated as 13% of the
            // bounding-box width.
            var descriptor = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.FontDescriptor },
                { NameToken.FontName, fontName },
                { NameToken.Flags, new NumericToken(4) },
                { NameToken.FontBbox, new ArrayToken(
                    new IToken[]
                    {
                        Scale(bounds.Left),
                        Scale(bounds.Bottom),
                        Scale(bounds.Right),
                        Scale(bounds.Top),
                    })
                },
                { NameToken.ItalicAngle, new NumericToken(postTable.ItalicAngle) },
                { NameToken.Ascent, Scale(horizontalHeader.Ascent) },
                { NameToken.Descent, Scale(horizontalHeader.Descent) },
                { NameToken.CapHeight, Scale(os2Version2Plus?.CapHeight ?? horizontalHeader.Ascent) },
                { NameToken.StemV, Scale(bounds.Width * 0.13) },
                { NameToken.FontFile2, fontFile },
                { NameToken.CidSet, cidSet },
            };

            // XHeight exists only in OS/2 version 2 and later, so it is added only when that table
            // type is present.
            if (os2Version2Plus != null)
            {
                descriptor[NameToken.Xheight] = Scale(os2Version2Plus.XHeight);
            }

            return new DictionaryToken(descriptor);
        }
    }
}
