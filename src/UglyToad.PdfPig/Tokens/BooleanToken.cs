namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A boolean object.
    /// </summary>
    public sealed class BooleanToken : IDataToken<bool>
    {
        /// <summary>
        /// The value true.
        /// </summary>
        public static BooleanToken True { get; } = new BooleanToken(true);

        /// <summary>
        /// The value false.
        /// </summary>
        public static BooleanToken False { get; } = new BooleanToken(false);

        /// <inheritdoc />
        public bool Data { get; }

        private BooleanToken(bool data)
        {
            Data = data;
        }
    }
}
