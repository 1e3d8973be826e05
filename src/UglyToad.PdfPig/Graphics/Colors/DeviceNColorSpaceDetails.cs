/*
 * Describes DeviceN color space details through a nested attributes struct built from a subtype
 * name and up to three optional dictionaries.
 */
namespace UglyToad.PdfPig.Graphics.Colors
{
    using System.Runtime.CompilerServices;
    using Content;
    using Core;
    using Functions;
    using PdfPig.Tokens;

    public sealed class DeviceNColorSpaceDetails : ColorSpaceDetails
    {
        public struct DeviceNColorSpaceAttributes
        {
            /// <summary>
            /// The parameterless constructor is declared explicitly and leaves the struct at its
            /// default state.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public DeviceNColorSpaceAttributes()
            {
            }

            /// <summary>
            /// Nothing is stored from these arguments, so the result matches the parameterless
            /// constructor.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public DeviceNColorSpaceAttributes(NameToken subtypeName, DictionaryToken? dictionaryToken, DictionaryToken? dictionaryTokenNames, DictionaryToken? processToken)
            {
            }
        }
    }
}
