using System;
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig
{
    /// <summary>
    /// Extensions for the tokens of a document.
    /// </summary>
    public static class PdfExtensions
    {
        /// <summary>
        /// The data of the stream with the filters of its /Filter applied in order.
        /// </summary>
        public static ReadOnlyMemory<byte> Decode(this StreamToken stream, ILookupFilterProvider filterProvider, IPdfTokenScanner scanner)
        {
            var dictionary = stream.StreamDictionary;
            var filters = AsList(dictionary, NameToken.Filter, scanner);
            var parameters = AsList(dictionary, NameToken.DecodeParms, scanner);

            var data = stream.Data;
            for (var i = 0; i < filters.Count; i++)
            {
                var name = filters[i] as NameToken ?? throw new PdfDocumentFormatException("A /Filter entry is not a name.");
                data = filterProvider.GetFilter(name).Decode(data, i < parameters.Count ? parameters[i] as DictionaryToken ?? DictionaryToken.Empty : DictionaryToken.Empty);
            }

            return data;
        }

        /// <summary>
        /// The resolved value of the key: the items of an array, or the value alone.
        /// </summary>
        private static IReadOnlyList<IToken> AsList(DictionaryToken dictionary, NameToken key, IPdfTokenScanner scanner)
        {
            var value = PdfDocument.Resolve(dictionary, key, scanner);
            var items = value is ArrayToken array ? array.Data : value == null ? Array.Empty<IToken>() : new[] { value };
            return items.Select(x => PdfDocument.Resolve(x, scanner)).ToList();
        }
    }
}
