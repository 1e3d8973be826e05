/*
 * Serves reads from an in-memory block through one cursor that Seek sets and Read advances. Seek
 * clamps the cursor to the range 0 to Length, so Read never slices past the end.
 */
using System;

namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// Input bytes held in memory.
    /// </summary>
    public sealed class MemoryInputBytes : IInputBytes
    {
        private readonly ReadOnlyMemory<byte> bytes;
        private int position;

        /// <inheritdoc />
        public long Length => bytes.Length;

        /// <summary>
        /// Create a new <see cref="MemoryInputBytes"/>.
        /// </summary>
        public MemoryInputBytes(ReadOnlyMemory<byte> bytes)
        {
            this.bytes = bytes;
        }

        /// <inheritdoc />
        public void Seek(long position)
        {
            // Example: with 10 bytes, Seek(-5) gives 0 and Seek(50) gives 10. The clamp also keeps
            // the cast to int in range.
            this.position = (int)Math.Clamp(position, 0, bytes.Length);
        }

        /// <inheritdoc />
        public int Read(Span<byte> buffer)
        {
            // At position 8 of 10, a 4-byte buffer gets 2 bytes; at the end it gets 0.
            var count = Math.Min(buffer.Length, bytes.Length - position);
            bytes.Span.Slice(position, count).CopyTo(buffer);
            position += count;
            return count;
        }
    }
}
