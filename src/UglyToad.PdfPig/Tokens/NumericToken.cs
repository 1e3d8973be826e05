using System;
using System.Globalization;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// An integer or real number.
    /// </summary>
    public sealed class NumericToken : IDataToken<double>
    {
        /// <inheritdoc />
        public double Data { get; }

        /// <summary>
        /// The value as a whole number.
        /// </summary>
        public long Long => (long)Data;

        /// <summary>
        /// Whether the value has a fractional part.
        /// </summary>
        public bool HasDecimalPlaces => Math.Floor(Data) != Data;

        /// <summary>
        /// Create a new <see cref="NumericToken"/>.
        /// </summary>
        public NumericToken(double data)
        {
            Data = data;
        }

        /// <inheritdoc />
        public override string ToString() => Data.ToString("0.##########", CultureInfo.InvariantCulture);
    }
}
