namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// Where an object is stored: at an offset in the file, or at an index in an object stream.
    /// </summary>
    public readonly struct XrefLocation
    {
        /// <summary>
        /// The byte offset in the file, or the object number of the object stream.
        /// </summary>
        public long Value { get; }

        /// <summary>
        /// The index in the object stream, or -1 for an object stored in the file.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Whether the object is stored in an object stream.
        /// </summary>
        public bool IsInObjectStream => Index >= 0;

        private XrefLocation(long value, int index)
        {
            Value = value;
            Index = index;
        }

        /// <summary>
        /// An object at the given byte offset in the file.
        /// </summary>
        public static XrefLocation File(long offset) => new XrefLocation(offset, -1);

        /// <summary>
        /// An object at the given index of the object stream with the given object number.
        /// </summary>
        public static XrefLocation Stream(long objectStreamNumber, int index) => new XrefLocation(objectStreamNumber, index);
    }
}
