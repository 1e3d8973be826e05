/*
 * Tokenizes PDF syntax from a byte buffer, starting at a movable position. Whitespace and %
 * comments are skipped first. The next byte then chooses a reader for a name, literal string,
 * array, dictionary or hex string; anything else is read as a keyword, boolean, null, number or
 * indirect reference. Arrays and dictionaries call ReadToken for their items, so nesting is
 * handled by recursion. ReadObject reads the "n g obj" header and, when a dictionary is followed
 * by "stream", slices the stream bytes by /Length, asking the scanner when the length is indirect.
 * Position is left just past what was read, so callers can reposition and reuse one parser.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Tokenization
{
    /// <summary>
    /// Reads PDF objects from bytes, starting at a position.
    /// </summary>
    internal sealed class TokenParser
    {
        private readonly ReadOnlyMemory<byte> bytes;

        /// <summary>
        /// Settable, so callers can jump to absolute offsets within the same buffer.
        /// </summary>
        public int Position { get; set; }

        public TokenParser(ReadOnlyMemory<byte> bytes, int position)
        {
            this.bytes = bytes;
            Position = position;
        }

        /// <summary>
        /// The span is taken anew on each access, since a span cannot be stored in a field of a
        /// class.
        /// </summary>
        private ReadOnlySpan<byte> Span => bytes.Span;

        private bool AtEnd => Position >= bytes.Length;

        /// <summary>
        /// The six PDF whitespace bytes: NUL, tab, line feed, form feed, carriage return and space.
        /// </summary>
        private static bool IsWhitespace(byte b) => b == 0 || b == 9 || b == 10 || b == 12 || b == 13 || b == 32;

        private static bool IsDelimiter(byte b) => b == '(' || b == ')' || b == '<' || b == '>' || b == '['
            || b == ']' || b == '{' || b == '}' || b == '/' || b == '%';

        private static bool IsRegular(byte b) => !IsWhitespace(b) && !IsDelimiter(b);

        private void SkipWhitespace()
        {
            while (!AtEnd)
            {
                // A comment runs up to the next CR or LF, and that end-of-line byte is then
                // skipped as whitespace on the next pass.
                if (Span[Position] == '%')
                {
                    while (!AtEnd && Span[Position] != '\r' && Span[Position] != '\n')
                    {
                        Position++;
                    }
                }
                else if (IsWhitespace(Span[Position]))
                {
                    Position++;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a run of regular characters, such as <c>obj</c> or <c>trailer</c>; empty when none follows.
        /// </summary>
        public string ReadKeyword()
        {
            SkipWhitespace();
            var start = Position;
            while (!AtEnd && IsRegular(Span[Position]))
            {
                Position++;
            }

            // Encoding.ASCII turns any byte above 127 into '?'.
            return Encoding.ASCII.GetString(Span.Slice(start, Position - start));
        }

        public IToken ReadToken()
        {
            SkipWhitespace();
            if (AtEnd)
            {
                // Running out of data where a token is required is an error, unlike ReadKeyword,
                // which returns empty.
                throw new PdfDocumentFormatException("Unexpected end of data.");
            }

            var start = Position;
            switch ((char)Span[Position])
            {
                case '/':
                    return ReadName();
                case '(':
                    return ReadLiteralString();
                case '[':
                    return ReadArray();
                case '<':
                    // "<<" opens a dictionary and a single "<" opens a hex string; the bounds
                    // check keeps a "<" in the last byte from reading past the end.
                    return Position + 1 < bytes.Length && Span[Position + 1] == '<' ? ReadDictionary() : ReadHexString();
            }

            // A stray delimiter such as ')', ']', '{' or a single '>' gives an empty keyword here,
            // which fails the number parse below and throws with the unchanged start offset.
            var keyword = ReadKeyword();
            switch (keyword)
            {
                case "true":
                    return BooleanToken.True;
                case "false":
                    return BooleanToken.False;
                case "null":
                    return NullToken.Instance;
            }

            // Only a leading sign and a decimal point are allowed, so "-3.5" parses but "1e5" does
            // not.
            if (!double.TryParse(keyword, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var value))
            {
                throw new PdfDocumentFormatException($"Unexpected '{keyword}' at offset {start}.");
            }

            var number = new NumericToken(value);
            // Reals and negative numbers cannot be object numbers, so they are returned without
            // looking ahead for a reference.
            if (keyword.Contains('.') || value < 0)
            {
                return number;
            }

            // An integer followed by another integer and R is an indirect reference.
            var afterNumber = Position;
            // For "12 0 R" the lookahead reads "0" and then "R", giving reference 12 0. For "[12
            // 5]" the second keyword is empty at ']', so the lookahead fails. NumberStyles.None
            // also rejects a signed generation such as "-1".
            var generation = ReadKeyword();
            if (generation.Length > 0 && int.TryParse(generation, NumberStyles.None, CultureInfo.InvariantCulture, out var generationNumber)
                && ReadKeyword() == "R")
            {
                return new IndirectReferenceToken(new IndirectReference((long)value, generationNumber));
            }

            // When the lookahead fails, Position is restored so the following keyword or number is
            // read again as a token of its own.
            Position = afterNumber;
            return number;
        }

        /// <summary>
        /// Reads <c>n g obj</c>, the object and, after a dictionary, its stream. An indirect /Length is
        /// looked up through the scanner.
        /// </summary>
        public ObjectToken ReadObject(IPdfTokenScanner scanner)
        {
            var start = Position;
            // The first ReadToken sees "0 obj" after the number, fails the reference lookahead and
            // returns the bare number, so the header reads as two numbers followed by the keyword.
            if (!(ReadToken() is NumericToken number) || !(ReadToken() is NumericToken generation) || ReadKeyword() != "obj")
            {
                throw new PdfDocumentFormatException($"No object at offset {start}.");
            }

            var token = ReadToken();
            var afterToken = Position;
            if (token is DictionaryToken dictionary && ReadKeyword() == "stream")
            {
                // "stream" is followed by CRLF, which skips two bytes, or by one end-of-line byte,
                // which skips one.
                Position += Span[Position] == '\r' && Position + 1 < bytes.Length && Span[Position + 1] == '\n' ? 2 : 1;
                dictionary.TryGet(NameToken.Length, out var lengthToken);
                if (lengthToken is IndirectReferenceToken lengthReference)
                {
                    // Resolving an indirect /Length can make the scanner parse another object from
                    // the file while this one is still being read.
                    lengthToken = scanner.Get(lengthReference.Data)?.Data;
                }

                // The length must be non-negative and fit within the remaining bytes; for example,
                // Position 1000 with /Length 500 in a 1400-byte buffer fails.
                if (!(lengthToken is NumericToken length) || length.Long < 0 || Position + length.Long > bytes.Length)
                {
                    throw new PdfDocumentFormatException($"The stream of object {number.Long} has no valid /Length.");
                }

                // Slicing ReadOnlyMemory shares the buffer and does not copy the stream bytes.
                var data = bytes.Slice(Position, (int)length.Long);
                Position += (int)length.Long;
                // ReadKeyword skips whitespace first, so an end of line before "endstream" is
                // accepted; any other keyword there means /Length did not match the data.
                if (ReadKeyword() != "endstream")
                {
                    throw new PdfDocumentFormatException($"The stream of object {number.Long} does not end at its /Length.");
                }

                token = new StreamToken(dictionary, data);
            }
            else
            {
                // Without a "stream" keyword, Position goes back so that the keyword just read is
                // not consumed.
                Position = afterToken;
            }

            // The recorded location is the offset where the "n g obj" header starts.
            return new ObjectToken(XrefLocation.File(start), new IndirectReference(number.Long, (int)generation.Long), token);
        }

        private NameToken ReadName()
        {
            Position++;
            var name = new List<byte>();
            while (!AtEnd && IsRegular(Span[Position]))
            {
                // '#' followed by two hex digits stands for one byte, so "/A#20B" becomes "A B"; a
                // '#' without two valid hex digits is kept as it is.
                if (Span[Position] == '#' && Position + 2 < bytes.Length
                    && byte.TryParse(Encoding.ASCII.GetString(Span.Slice(Position + 1, 2)), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var escaped))
                {
                    name.Add(escaped);
                    Position += 3;
                }
                else
                {
                    name.Add(Span[Position++]);
                }
            }

            // The collected bytes are decoded as UTF-8 to form the name's text, and a lone '/'
            // gives an empty name.
            return NameToken.Create(Encoding.UTF8.GetString(name.ToArray()));
        }

        private StringToken ReadLiteralString()
        {
            Position++;
            var result = new List<byte>();
            // depth counts the unescaped '(' bytes, so balanced parentheses inside the string stay
            // part of it.
            var depth = 0;
            while (true)
            {
                if (AtEnd)
                {
                    throw new PdfDocumentFormatException("A string is not closed.");
                }

                var b = Span[Position++];
                // The post-decrement tests depth before lowering it: at depth 0 the ')' ends the
                // string, otherwise it closes a nested '(' and is kept. Example: "(a(b)c)" yields
                // "a(b)c".
                if (b == ')' && depth-- == 0)
                {
                    break;
                }

                if (b == '(')
                {
                    depth++;
                }
                else if (b == '\\' && !AtEnd)
                {
                    ReadEscape(result);
                    // continue skips the Add below, because ReadEscape adds its own byte or none
                    // at all.
                    continue;
                }
                else if (b == '\r')
                {
                    // An end of line in a string is read as a single line feed.
                    if (!AtEnd && Span[Position] == '\n')
                    {
                        Position++;
                    }

                    b = (byte)'\n';
                }

                result.Add(b);
            }

            var bytesOfString = result.ToArray();
            return new StringToken(StringToken.Decode(bytesOfString, out var isUtf16), isUtf16);
        }

        /// <summary>
        /// Reads the escape after a backslash and adds its byte; a line continuation adds nothing.
        /// </summary>
        private void ReadEscape(List<byte> result)
        {
            var c = Span[Position++];
            // The position of the escape letter in "nrtbf" picks the control character at the same
            // position, so an escaped n becomes a line feed and an escaped t a tab.
            var escape = "nrtbf".IndexOf((char)c);
            if (escape >= 0)
            {
                result.Add((byte)"\n\r\t\b\f"[escape]);
                return;
            }

            if (c == '\r' || c == '\n')
            {
                // A backslash at the end of a line continues the string on the next line.
                if (c == '\r' && !AtEnd && Span[Position] == '\n')
                {
                    Position++;
                }

                return;
            }

            // Up to three octal digits make one byte, so "\101" gives 65; the cast keeps only the
            // low 8 bits, so "\777" (511) gives 255.
            if (c >= '0' && c <= '7')
            {
                var value = c - '0';
                for (var i = 0; i < 2 && !AtEnd && Span[Position] >= '0' && Span[Position] <= '7'; i++)
                {
                    value = value * 8 + Span[Position++] - '0';
                }

                result.Add((byte)value);
                return;
            }

            // Any other character after a backslash, such as ( ) or \, stands for itself.
            result.Add(c);
            return;
        }

        private HexToken ReadHexString()
        {
            Position++;
            var characters = new StringBuilder();
            while (true)
            {
                if (AtEnd)
                {
                    throw new PdfDocumentFormatException("A hex string is not closed.");
                }

                var b = Span[Position++];
                if (b == '>')
                {
                    break;
                }

                // Whitespace inside a hex string is dropped and any other non-hex byte throws, so
                // "<48 65>" collects "4865".
                if (Uri.IsHexDigit((char)b))
                {
                    characters.Append((char)b);
                }
                else if (!IsWhitespace(b))
                {
                    throw new PdfDocumentFormatException($"'{(char)b}' in a hex string at offset {Position - 1}.");
                }
            }

            // The digits are passed on exactly as collected, including when their count is odd.
            return new HexToken(characters.ToString().AsSpan());
        }

        private ArrayToken ReadArray()
        {
            Position++;
            var items = new List<IToken>();
            while (true)
            {
                SkipWhitespace();
                // The ']' check comes after SkipWhitespace, so "[ ]" gives an empty array; data
                // that ends without ']' makes ReadToken throw.
                if (!AtEnd && Span[Position] == ']')
                {
                    Position++;
                    return new ArrayToken(items);
                }

                items.Add(ReadToken());
            }
        }

        private DictionaryToken ReadDictionary()
        {
            Position += 2;
            var entries = new Dictionary<NameToken, IToken>();
            while (true)
            {
                SkipWhitespace();
                // Both bytes of ">>" are checked together, so a lone '>' is not taken as the end.
                if (Position + 1 < bytes.Length && Span[Position] == '>' && Span[Position + 1] == '>')
                {
                    Position += 2;
                    return new DictionaryToken(entries);
                }

                if (!(ReadToken() is NameToken key))
                {
                    throw new PdfDocumentFormatException($"A dictionary key that is not a name before offset {Position}.");
                }

                // A repeated key overwrites the earlier value, so the last one wins. A key with no
                // value before ">>" makes ReadToken fail on the '>'.
                entries[key] = ReadToken();
            }
        }
    }
}
