using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Filters
{
    /// <summary>
    /// Finds the filter for a name in a stream's /Filter.
    /// </summary>
    public interface ILookupFilterProvider
    {
        /// <summary>
        /// The filter with the given name.
        /// </summary>
        /// <exception cref="System.NotSupportedException">The library has no such filter.</exception>
        IFilter GetFilter(NameToken name);
    }
}
