/*
 * Exception type for errors in this library, with constructors for a message, an inner exception,
 * or both.
 */
using System;

namespace SoltaLix
{
    /**
    * The exception thrown by this library.
    */
    class FenmetoException : Exception
    {

        public FenmetoException(String message) : base(message)
        {

        }


        public FenmetoException() : base()
        {
        }

        public FenmetoException(String message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// Reuses the wrapped exception's message, so ex must not be null.
        /// </summary>
        public FenmetoException(Exception ex) : base(ex.Message,ex)
        {
        }
    }
}
