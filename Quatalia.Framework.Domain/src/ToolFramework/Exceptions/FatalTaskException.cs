namespace Quatalia.Framework.Domain.ToolFramework.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using Quatalia.Framework.Domain.Exceptions;

    /// <summary>
    /// Indicates a Task encountered a fatal exception.
    /// </summary>
    /// <remarks>
    /// Requires attention, examination and may be a result of a serious error in system code,
    /// rather than user input.
    /// </remarks>
    public class FatalTaskException : EnterpriseException
    {
        #region Fields

        /// <summary>
        /// Used only by the parameterless constructor.
        /// </summary>
        private const string DEFAULT_ERROR_MESSAGE  ="Task encountered a fatal exception.";

        #endregion

        #region CTORS

        public FatalTaskException() : base(DEFAULT_ERROR_MESSAGE)
        {
        }

        public FatalTaskException(string message) : base(message)
        {
        }

        public FatalTaskException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public FatalTaskException(string message, Severity severity) : base(message, severity)
        {
        }

        public FatalTaskException(string message, Exception innerException, Severity severity)
            : base(message,innerException, severity)
        {
        }

        /// <summary>
        /// Needed for the exception to be rebuilt when it is deserialized.
        /// </summary>
        public FatalTaskException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

    }
}
