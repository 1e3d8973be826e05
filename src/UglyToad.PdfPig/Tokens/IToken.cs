namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// An object read from or written to a PDF file.
    /// </summary>
    public interface IToken
    {
    }
}
