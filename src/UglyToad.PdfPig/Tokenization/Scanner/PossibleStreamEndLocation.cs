/*
 * Internal struct pairing a distance with an operator token as a possible stream end; its
 * constructor stores neither.
 */
namespace UglyToad.PdfPig.Tokenization.Scanner
{
    using System.Runtime.CompilerServices;
    using Tokens;

    internal struct PossibleStreamEndLocation
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PossibleStreamEndLocation(long givenDistance, OperatorToken instructionToken)
        {
        }
    }
}
