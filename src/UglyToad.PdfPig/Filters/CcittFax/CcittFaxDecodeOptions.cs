/*
 * Bundles the settings for CCITT fax decoding into one immutable value that the constructor fills
 * once.
 */
namespace UglyToad.PdfPig.Filters.CcittFax
{
    /// <summary>
    /// As a readonly struct with get-only properties, an instance cannot change after construction
    /// and is copied by value when passed.
    /// </summary>
    internal readonly struct CcittFaxDecodeOptions
    {
        internal int Columns { get; }
        internal int InitialRowCapacity { get; }
        internal CcittFaxCompressionType CompressionType { get; }
        internal bool EncodedByteAlign { get; }
        internal bool BlackIsOne { get; }
        internal bool AcceptOptionalEndOfLine { get; }
        internal bool EndOfBlock { get; }
        internal bool RequireEndOfLine { get; }
        internal bool VerifyEndMarker { get; }
        internal bool AllowIncompleteTermination { get; }
        internal int DeclaredRows { get; }
        internal bool AllowEndOfInput { get; }
        /// <summary>
        /// Typed long, unlike the int row limits below, so this byte limit can exceed int.MaxValue.
        /// </summary>
        internal long MaximumAllocatedBufferBytes { get; }
        internal int MaximumStoredRows { get; }
        internal int MaximumDecodedRows { get; }

        /// <summary>
        /// Only the first five arguments are required. The optional ones default to false or zero,
        /// except requireEndOfLine, which defaults to true. Each argument is stored as given,
        /// without range checks. A default(CcittFaxDecodeOptions) skips this constructor, so its
        /// RequireEndOfLine is false and every other member is zero or false.
        /// </summary>
        internal CcittFaxDecodeOptions(int columns, int initialRowCapacity, CcittFaxCompressionType compressionType,
            bool encodedByteAlign,
            bool blackIsOne,
            bool acceptOptionalEndOfLine = false,
            bool endOfBlock = false,
            bool requireEndOfLine = true,
            bool verifyEndMarker = false,
            bool allowIncompleteTermination = false,
            int declaredRows = 0,
            bool allowEndOfInput = false,
            long maximumAllocatedBufferBytes = 0,
            int maximumStoredRows = 0,
            int maximumDecodedRows = 0)
        {
            Columns = columns;
            InitialRowCapacity = initialRowCapacity;
            CompressionType = compressionType;
            EncodedByteAlign = encodedByteAlign;
            BlackIsOne = blackIsOne;
            AcceptOptionalEndOfLine = acceptOptionalEndOfLine;
            EndOfBlock = endOfBlock;
            RequireEndOfLine = requireEndOfLine;
            VerifyEndMarker = verifyEndMarker;
            AllowIncompleteTermination = allowIncompleteTermination;
            DeclaredRows = declaredRows;
            AllowEndOfInput = allowEndOfInput;
            MaximumAllocatedBufferBytes = maximumAllocatedBufferBytes;
            MaximumStoredRows = maximumStoredRows;
            MaximumDecodedRows = maximumDecodedRows;
        }
    }
}
