/*
 * Maps a /Filter name to its decoder: FlateDecode gets the one FlateFilter held by the singleton,
 * and any other name throws NotSupportedException.
 */
using System;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Filters
{
    /// <summary>
    /// The filters the library has.
    /// </summary>
    internal sealed class DefaultFilterProvider : ILookupFilterProvider
    {
        public static DefaultFilterProvider Instance { get; } = new DefaultFilterProvider();

        /// <summary>
        /// FlateFilter has no fields, so this one instance serves every call.
        /// </summary>
        private readonly IFilter flate = new FlateFilter();

        public IFilter GetFilter(NameToken name)
        {
            if (name.Equals(NameToken.FlateDecode))
            {
                return flate;
            }

            throw new NotSupportedException($"The filter {name} is not supported.");
        }
    }
}
