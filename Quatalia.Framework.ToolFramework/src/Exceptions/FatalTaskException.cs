/*
 * Defines an exception for a task that cannot continue, with constructors that each forward their
 * arguments unchanged to EnterpriseException, optionally adding an inner exception or a Severity.
 */
using Quatalia.Framework.Domain.Exceptions;
using SERIALIZATIONINFO = System.Runtime.Serialization.SerializationInfo; 
using STREAMINGCONTEXT = System.Runtime.Serialization.StreamingContext; 

namespace Quatalia.Framework.ToolFramework.Exceptions
{
    public class FatalTaskException : EnterpriseException
    {
        /// <summary>
        /// Message that the parameterless constructor passes to the base class in place of a
        /// caller-supplied one.
        /// </summary>
        private const string DEFAULT_ERROR_MESSAGE = "Task encountered a fatal exception.";

        public FatalTaskException()
            : base(DEFAULT_ERROR_MESSAGE)
        {
        }

        public FatalTaskException(string message)
            : base(message)
        {
        }

        public FatalTaskException(string message, System.Exception innerException)
            : base(message, innerException)
        { }

        public FatalTaskException(string message, Severity severity)
            : base(message, severity)
        {
        }

        public FatalTaskException(string message, System.Exception innerException, Severity severity)
            : base(message, innerException, severity)
        { }

        /// <summary>
        /// Deserialization constructor: the runtime calls it with the serialized data and context,
        /// which go straight to the base class to restore its state.
        /// </summary>
        public FatalTaskException(SERIALIZATIONINFO info, STREAMINGCONTEXT context)
            : base(info, context)
        {
        }
    }
}
