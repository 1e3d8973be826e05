namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A token that carries a value.
    /// </summary>
    public interface IDataToken<out T> : IToken
    {
        /// <summary>
        /// The value of the token.
        /// </summary>
        T Data { get; }
    }
}
