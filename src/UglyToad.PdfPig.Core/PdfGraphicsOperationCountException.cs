/*
 * Declares a serializable exception type that adds no state of its own and hands messages and
 * inner exceptions straight to the base Exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace UglyToad.PdfPig.Core
{
    [Serializable]
    public class PdfGraphicsOperationCountException : Exception
    {
        /// <summary>
        /// With no message given, the base Exception supplies its default message.
        /// </summary>
        public PdfGraphicsOperationCountException()
        {
        }

        public PdfGraphicsOperationCountException(string message) : base(message)
        {
        }

        public PdfGraphicsOperationCountException(string message, Exception inner) : base(message, inner)
        {
        }
        
        /// <summary>
        /// Rebuilds an instance from serialized data, which the Serializable attribute alone does
        /// not provide for a type derived from Exception.
        /// </summary>
        protected PdfGraphicsOperationCountException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
