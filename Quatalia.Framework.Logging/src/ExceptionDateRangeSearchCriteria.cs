/*
 * Describes an exception search limited to a date range, with optional text and severity filters,
 * and turns it into a named command plus a SQL parameter list for the base search criteria type.
 * The constructor stores the values and sets CommandName. CommandParameters reads the public
 * properties when it is called, so setter changes made after construction still reach the
 * parameters. Only filters that hold content become parameters.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Logging
{
    [Serializable]
    public class ExceptionDateRangeSearchCriteria : ExceptionSearchCriteria
    {
        #region Constants
        /// <summary>
        /// Assigned to the inherited CommandName by the full constructor, so every instance of this
        /// type targets the same command whatever its filter values.
        /// </summary>
        private const string COMMAND_NAME = "ExceptionsMatchingDateRangeCriteria";
        private const string PARAM_START_DATE = "@StartDate";
        private const string PARAM_END_DATE = "@EndDate";
        private const string PARAM_DESCRIPTION = "@Description";
        private const string PARAM_STACKTRACE = "@StackTrace";
        private const string PARAM_USER = "@User";
        private const string PARAM_SERVER = "@Server";
        private const string PARAM_SOURCE = "@Source";
        private const string PARAM_SEVERITY = "@Severity";
        #endregion

        #region Private Member Variables
        private DateTime i_StartDate;
        private DateTime i_EndDate;
        private string i_Description;
        private string i_StackTrace;
        private string i_User;
        private string i_Server;
        private Severity i_Severity;
        private string i_Source;
        #endregion

        #region Command Parameter Definition
        public override ArrayList CommandParameters()
        {
            // The list from the base class is built on here, so parameters from the base come
            // first.
            ArrayList parms = base.CommandParameters();

            // Mandatory parms
            parms.Add(new SqlParameter(PARAM_START_DATE, FromDate));
            // Both dates are added on every call, whatever their values, because the date range is
            // the required part of this search.
            parms.Add(new SqlParameter(PARAM_END_DATE, ToDate));

            // Empty or null filters are left off entirely, so the stored command must give those
            // parameters defaults.
            if (Description != null && Description.Length > 0) parms.Add(new SqlParameter(PARAM_DESCRIPTION, Description));
            if (StackTrace != null && StackTrace.Length > 0) parms.Add(new SqlParameter(PARAM_STACKTRACE, StackTrace));
            if (User != null && User.Length > 0) parms.Add(new SqlParameter(PARAM_USER, User));
            if (Server != null && Server.Length > 0) parms.Add(new SqlParameter(PARAM_SERVER, Server));
            // Severity.None stands for no severity filter. Any other value is sent as its numeric
            // enum value narrowed to Int16, and Convert.ToInt16 throws OverflowException for a
            // value outside that range.
            if (Severity != Severity.None) parms.Add(new SqlParameter(PARAM_SEVERITY, Convert.ToInt16(Severity)));
            if (Source != null && Source.Length > 0) parms.Add(new SqlParameter(PARAM_SOURCE, Source));

            // The caller gets the base list with up to eight entries appended: two dates always,
            // plus up to six optional filters.
            return parms;
        }
        #endregion

        #region Public Properties
        public DateTime FromDate
        {
            get { return i_StartDate; }
            set { i_StartDate = value; }
        }

        public DateTime ToDate
        {
            get { return i_EndDate; }
            set { i_EndDate = value; }
        }

        public string Description
        {
            get { return i_Description; }
            set { i_Description = value; }
        }

        public string StackTrace
        {
            get { return i_StackTrace; }
            set { i_StackTrace = value; }
        }

        public string User
        {
            get { return i_User; }
            set { i_User = value; }
        }

        public string Server
        {
            get { return i_Server; }
            set { i_Server = value; }
        }

        public Severity Severity
        {
            get { return i_Severity; }
            set { i_Severity = value; }
        }

        public string Source
        {
            get { return i_Source; }
            set { i_Source = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Empty strings here mean each optional filter is omitted from the parameters.
        /// </summary>
        public ExceptionDateRangeSearchCriteria(DateTime fromDate, DateTime toDate) : this(fromDate, toDate, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, Severity.None)
        {
        }

        /// <summary>
        /// Null strings are accepted and act like empty ones, because CommandParameters checks for
        /// null before it checks Length.
        /// </summary>
        public ExceptionDateRangeSearchCriteria(DateTime fromDate, DateTime toDate, string description, 
                                                string stackTrace, string user, string server, string source, Severity severity)
        {
            FromDate = fromDate;
            ToDate = toDate;
            Description = description;
            StackTrace = stackTrace;
            User = user;
            Server = server;
            Source = source;
            Severity = severity;
            // CommandName is always COMMAND_NAME here; no constructor argument can change it.
            CommandName = COMMAND_NAME;
        }
        #endregion
    }
}
