/*
 * Reads the domain's password and lockout policy once, when the object is built: the constructor
 * finds the default naming context, binds to that domain object with the service account and keeps
 * one search result. Each property then converts one attribute of that stored result on every
 * read, through Int64ValueOf and, for intervals, TimeSpanValueOf. Changes made to the domain
 * afterwards are not seen until a new instance is built.
 */
using System;
using System.DirectoryServices;

namespace ActiveDirectoryServices
{
    /// <summary>
    /// The domain's password and lockout policy, read from the domain object named by the
    /// directory's default naming context.
    /// </summary>
    [Serializable]
    public class DomainPolicy : AbstractActiveDirectoryService
    {
        #region Constructors

        public DomainPolicy(string connectionString) : base(connectionString)
        {
            // This DN serves both as the search base below and as the DomainDistinguishedName
            // value.
            i_DomainDistinguishedName = new LookUpService(connectionString).DefaultNamingContext;

            using (DirectoryEntry domain = new DirectoryEntry(string.Format(FORMAT_LDAP_PATH, DomainName, i_DomainDistinguishedName), ActiveDirectoryUserName, Password, AuthenticationType))
            {
                // Base scope with a match-all filter returns only the domain object itself, and
                // loads only the listed policy attributes.
                using (DirectorySearcher searcher = new DirectorySearcher(domain, FILTER_ALL, POLICY_ATTRIBUTES, SearchScope.Base))
                {
                    // FindOne can return null, and then every property reads as 0 or
                    // TimeSpan.Zero.
                    i_Policy = searcher.FindOne();
                }
            }
        }

        #endregion

        #region Properties

        public string DomainDistinguishedName
        {
            get { return i_DomainDistinguishedName; }
        }

        public TimeSpan MaxPasswordAge
        {
            get { return TimeSpanValueOf("maxPwdAge"); }
        }

        public TimeSpan MinPasswordAge
        {
            get { return TimeSpanValueOf("minPwdAge"); }
        }

        public TimeSpan LockoutDuration
        {
            get { return TimeSpanValueOf("lockoutDuration"); }
        }

        public TimeSpan LockoutObservationWindow
        {
            get { return TimeSpanValueOf("lockOutObservationWindow"); }
        }

        public int LockoutThreshold
        {
            get { return (int)Int64ValueOf("lockoutThreshold"); }
        }

        public int MinPasswordLength
        {
            get { return (int)Int64ValueOf("minPwdLength"); }
        }

        public int PasswordHistoryLength
        {
            get { return (int)Int64ValueOf("pwdHistoryLength"); }
        }

        public PasswordPolicy PasswordProperties
        {
            // The raw flag bits are cast straight to PasswordPolicy, so bits with no named member
            // stay in the value.
            get { return (PasswordPolicy)Int64ValueOf("pwdProperties"); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Windows hands back a long, Mono a string; a missing attribute reads as 0.
        /// </summary>
        private long Int64ValueOf(string attributeName)
        {
            if (i_Policy == null || !i_Policy.Properties.Contains(attributeName)) return 0;
            // Only the first value is read; Convert.ToInt64 takes both the long and the string
            // form.
            return Convert.ToInt64(i_Policy.Properties[attributeName][0]);
        }

        /// <summary>
        /// Intervals are stored as negative counts of 100ns; the smallest long means "never",
        /// which reads as no interval.
        /// </summary>
        private TimeSpan TimeSpanValueOf(string attributeName)
        {
            long ticks = Int64ValueOf(attributeName);
            // This check must come first, because Math.Abs(long.MinValue) throws
            // OverflowException.
            if (ticks == long.MinValue) return TimeSpan.Zero;
            // Example: -864000000000 ticks gives a TimeSpan of one day; positive values pass
            // through unchanged.
            return TimeSpan.FromTicks(Math.Abs(ticks));
        }

        #endregion

        #region Constants

        private const string FORMAT_LDAP_PATH = "LDAP://{0}/{1}";
        private const string FILTER_ALL = "(objectClass=*)";
        private static readonly string[] POLICY_ATTRIBUTES = new string[] {
            "maxPwdAge", "minPwdAge", "lockoutDuration", "lockOutObservationWindow", "lockoutThreshold",
            "minPwdLength", "pwdHistoryLength", "pwdProperties" };

        #endregion

        #region Member Variables

        private string i_DomainDistinguishedName;
        /// <summary>
        /// The one search result that every property reads; it is null when the search found
        /// nothing.
        /// </summary>
        private SearchResult i_Policy;

        #endregion
    }
}
