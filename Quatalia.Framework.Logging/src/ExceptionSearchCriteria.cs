/*
 * Describes an exception search: a command name, which holds a placeholder text until set, plus a
 * parameter list that subclasses supply by overriding CommandParameters.
 */
using System;
using System.Collections;

namespace Quatalia.Framework.Logging
{
    [Serializable]
    public class ExceptionSearchCriteria
    {
        #region Constants
        private const string NO_COMMAND_DEFINED = "No Command Defined";
        #endregion

        #region Private Member Variables
        private string i_CommandName;
        #endregion

        #region Public Methods
        /// <summary>
        /// The base version returns a new empty list on every call; EventLogHandler.ExceptionsFor
        /// rejects any criteria.
        /// </summary>
        public virtual ArrayList CommandParameters()
        {
            return new ArrayList();
        }
        #endregion

        #region Public Properties
        public string CommandName
		{
			get { return i_CommandName; }
			set { i_CommandName = value; }
		}
		#endregion

        #region Constructors
        public ExceptionSearchCriteria()
		{
            CommandName = NO_COMMAND_DEFINED;
		}
        #endregion
    }
}
