namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// The null object.
    /// </summary>
    public sealed class NullToken : IToken
    {
        /// <summary>
        /// The single instance of the null object.
        /// </summary>
        public static NullToken Instance { get; } = new NullToken();

        private NullToken()
        {
        }
    }
}
