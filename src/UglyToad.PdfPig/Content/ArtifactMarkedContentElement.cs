/*
 * Marked content element for artifacts, exposing a write-only Attached list of name tokens.
 */
namespace UglyToad.PdfPig.Content
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Graphics;
    using Tokens;

    public sealed class ArtifactMarkedContentElement : MarkedContentElement
    {
        /// <summary>
        /// Attached property.
        /// </summary>
        public IReadOnlyList<NameToken> Attached
        {
            // The setter body is empty, so any assigned list is discarded; NoInlining keeps it a
            // distinct call.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
    }
}
