using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// Helpers for memory blocks.
    /// </summary>
    public static class MemoryHelper
    {
        /// <summary>
        /// A read-only stream over the memory, sharing its array where it has one.
        /// </summary>
        public static Stream AsReadOnlyMemoryStream(ReadOnlyMemory<byte> memory)
        {
            return MemoryMarshal.TryGetArray(memory, out var segment)
                ? new MemoryStream(segment.Array, segment.Offset, segment.Count, false)
                : new MemoryStream(memory.ToArray(), false);
        }
    }
}
