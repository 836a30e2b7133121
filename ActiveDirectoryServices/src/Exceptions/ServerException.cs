namespace ActiveDirectoryServices.Exceptions
{
	#region USING DIRECTIVES

	using System;
	// Quatalia Namespaces
	using Quatalia.Framework.Domain.Exceptions;

	#endregion //USING DIRECTIVES
    ///
    /// <summary>
    /// This exception is raised when an Active Directory transaction fails
    /// due to hardware or software failures.
    ///
    /// This class represents an exception thrown by program errors.  Although
    /// it inherits from EnterpriseException, using the Severity enum 
    /// provides little value for this class.  This class provides Severity
    /// as a way to convert this exception to an EnterpriseException in
    /// the rare case they should need to be. 
    /// </summary>
    [Serializable]
	public class ServerException : EnterpriseException
	{
        #region CLASS ATTRIBUTES
        ///
        /// <summary>
        /// Default message sent if the constructor fails to
        /// receive a message from the calling method.
        /// 
        /// </summary>
        private const string DEFAULT_MESSAGE =  "Connection to the server failed.";

        #endregion //CLASS ATTRIBUTES
        #region CONSTRUCTORS
        ///
        /// <summary>
        /// This constructor takes a string as its only parameter.
        /// The string should provide a message about the exception.
        /// The severity will be set to 'Major' and the message will
        /// be set to the string provided.
        /// 
        /// </summary>
        /// <param name="message">
        /// This contains a message that represents the exception.
        /// </param>
        public ServerException(string message) : this(message, null, Severity.Major) {}
        ///
        /// <summary>
        /// This constructor sets this Exception's InnerException.
        /// If this particular exception times out it will send
        /// back the exception that caused it.
        /// 
        /// </summary>
        /// <param name="innerException">
        /// This is the Exception that caused <b>this</b> Exception.
        /// </param>
        public ServerException(Exception innerException) : this(DEFAULT_MESSAGE, innerException, Severity.Major) {}
        ///
        /// <summary>
        /// This constructor takes both a string and an Exception.
        /// In the Directory Module the string parameter should contain the
        /// original error message from Active Directory.  The exception is the
        /// Exception that caused the Exception to be thrown.  The severity
        /// will be set to 'Major'.
        /// 
        /// </summary>
        /// <param name="message">
        /// This is the string that contains the message about the
        /// exception.
        /// </param>
        /// <param name="innerException">
        /// This is the Exception that caused <b>this</b> Exception.
        /// </param>
        public ServerException(string message, Exception innerException, Severity severity) : base(message, innerException, severity) {}

        #endregion //CONSTRUCTORS
    }
}
