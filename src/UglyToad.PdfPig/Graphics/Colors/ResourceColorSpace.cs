/*
 * Value type for a named color space resource that can be built from a name alone or paired with
 * an underlying token.
 */
namespace UglyToad.PdfPig.Graphics.Colors
{
    using System.Runtime.CompilerServices;
    using Tokens;

    public struct ResourceColorSpace
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ResourceColorSpace(NameToken colorSpaceName, IToken underlyingToken)
        {
        }

        /// <summary>
        /// Like the other overload, this constructor has an empty body and keeps nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ResourceColorSpace(NameToken colorSpaceName)
        {
        }
    }
}
