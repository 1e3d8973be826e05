using System;

namespace UglyToad.PdfPig.Core
{
    /// <summary>
    /// The bytes of a PDF file, read from a position.
    /// </summary>
    public interface IInputBytes
    {
        /// <summary>
        /// The number of bytes.
        /// </summary>
        long Length { get; }

        /// <summary>
        /// Move to the given position.
        /// </summary>
        void Seek(long position);

        /// <summary>
        /// Read bytes from the current position into the buffer and return how many were read.
        /// </summary>
        int Read(Span<byte> buffer);
    }
}
