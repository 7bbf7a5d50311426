using System;

namespace HF_ReaderLib
{
    /// <summary>
    /// This exception class represents a Reader exception.
    /// </summary>
    class HFReaderException : Exception
    {
        /// <summary>
        /// Represents the exception type.
        /// </summary>
        internal HFReaderExceptionType ExceptionType = HFReaderExceptionType.Null;
        /// <summary>
        /// Creates a HFReaderException with a given message.
        /// </summary>
        internal HFReaderException(String message)
            : base(message)
        {
        }
        /// <summary>
        /// Creates a HFReaderException with a given message and the inner exception that caused it.
        /// </summary>
        internal HFReaderException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
