using System;

namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// The object number and generation that identify an indirect object.
    /// </summary>
    public readonly struct IndirectReference : IEquatable<IndirectReference>
    {
        /// <summary>
        /// The object number.
        /// </summary>
        public long ObjectNumber { get; }

        /// <summary>
        /// The generation number.
        /// </summary>
        public int Generation { get; }

        /// <summary>
        /// Create a new <see cref="IndirectReference"/>.
        /// </summary>
        public IndirectReference(long objectNumber, int generation)
        {
            ObjectNumber = objectNumber;
            Generation = generation;
        }

        /// <inheritdoc />
        public bool Equals(IndirectReference other)
        {
            return ObjectNumber == other.ObjectNumber && Generation == other.Generation;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is IndirectReference other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return HashCode.Combine(ObjectNumber, Generation);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{ObjectNumber} {Generation}";
        }
    }
}
