/*
 * Exception raised when an Acc file header cannot be parsed, with constructors for a default
 * message, a caller-supplied message, or a wrapped cause.
 */
using System;

namespace ExpoAcc.AccessExport
{
    // <see cref="http://stackoverflow.com/questions/311165/how-do-you-create-a-custom-exception-in-net"/>
    // <see cref="http://stackoverflow.com/questions/10330943/how-to-initialize-a-custom-exception"/>
    /// <summary>
    /// Defines the <see cref="InvalidAccFileHeaderException" />.
    /// </summary>
    public class InvalidAccFileHeaderException : Exception
    {
        /// <summary>
        /// Uses the fixed default message, which the constructor taking an inner exception also
        /// uses.
        /// </summary>
        public InvalidAccFileHeaderException() : base("Analisi dell'intestazione del file Acc fallita")
        {
        }

        /// <summary>
        /// Replaces the default text entirely with the caller's message.
        /// </summary>
        public InvalidAccFileHeaderException(string Message) : base(Message)
        {
        }

        /// <summary>
        /// Keeps the default message and attaches the underlying failure as InnerException.
        /// </summary>
        public InvalidAccFileHeaderException(Exception innerException) : base("Analisi dell'intestazione del file Acc fallita", innerException)
        {
        }
    }
}
