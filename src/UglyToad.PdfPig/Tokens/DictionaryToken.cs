using System.Collections.Generic;
using System.Linq;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A dictionary object, its values keyed by the text of their names.
    /// </summary>
    public sealed class DictionaryToken : IDataToken<IReadOnlyDictionary<string, IToken>>
    {
        /// <summary>
        /// A dictionary with no entries.
        /// </summary>
        public static DictionaryToken Empty { get; } = new DictionaryToken(new Dictionary<string, IToken>());

        /// <inheritdoc />
        public IReadOnlyDictionary<string, IToken> Data { get; }

        /// <summary>
        /// Create a new <see cref="DictionaryToken"/>.
        /// </summary>
        public DictionaryToken(IReadOnlyDictionary<NameToken, IToken> data)
        {
            Data = data.ToDictionary(x => x.Key.Data, x => x.Value);
        }

        private DictionaryToken(Dictionary<string, IToken> data)
        {
            Data = data;
        }

        /// <summary>
        /// Get the value of the key, unresolved.
        /// </summary>
        public bool TryGet(NameToken name, out IToken token)
        {
            return Data.TryGetValue(name.Data, out token);
        }

        /// <summary>
        /// Get the value of the key when it is a token of the given type.
        /// </summary>
        public bool TryGet<T>(NameToken name, out T token) where T : class, IToken
        {
            token = TryGet(name, out var value) ? value as T : null;
            return token != null;
        }

        /// <summary>
        /// Whether the dictionary has the key.
        /// </summary>
        public bool ContainsKey(NameToken name) => Data.ContainsKey(name.Data);

        /// <summary>
        /// A copy of the dictionary with the key set to the value.
        /// </summary>
        public DictionaryToken With(NameToken key, IToken value)
        {
            return new DictionaryToken(new Dictionary<string, IToken>(Data) { [key.Data] = value });
        }

        /// <summary>
        /// A copy of the dictionary without the key.
        /// </summary>
        public DictionaryToken Without(NameToken key)
        {
            var copy = new Dictionary<string, IToken>(Data);
            copy.Remove(key.Data);
            return new DictionaryToken(copy);
        }
    }
}
