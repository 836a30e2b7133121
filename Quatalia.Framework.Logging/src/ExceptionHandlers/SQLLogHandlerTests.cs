/*
 * NUnit tests that pass EnterpriseException and WebException instances of each severity through
 * SQLLogHandler. Each test checks that handling puts an "Exception.OID" entry into the exception's
 * context, and prints that id. The fixture derives from AbstractBroker only to hold a connection
 * string, read from the "Admin.ConnectionString" configuration setting in its constructor, which
 * one test hands to the handler as a runtime setting. Before each test, setup enables
 * ExceptionWriter logging with an SQLLogHandler; teardown disables it and checks the writer's
 * handler count.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using NUnit.Framework;
using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Logging.ExceptionHandlers
{
    [TestFixture]
    public class SQLLogHandlerTests : AbstractBroker
    {
        #region Constants
        /// <summary>
        /// Configuration key read by AdministrativeConnectionString; if it is absent, the fixture
        /// cannot be constructed.
        /// </summary>
        private const string CONFIG_ADMIN_CONNECTION_STRING = "Admin.ConnectionString";
        /// <summary>
        /// Runtime setting key under which a test passes the connection string to SQLLogHandler.
        /// </summary>
        private const string CXN_RUNTIME_SETTING = "SQLLog.ConnectionString";
        private const string EXCEPTION_SOURCE = "SQLLogHandlerTests";
        private const string MSG_EXCEPTION = "Default exception message.";
        private const string MSG_INVALID_COUNT = "Event log record count did not match expected count.";
        private const string MSG_INVALID_SEVERITY_FOUND = "Severity level of event was not written to Event Log correctly.";
        private const string TEST_SERVER = "testserver.example";
        private const string TEST_USER = "Test.User";
        private const string TEST_SESSION = "ABCDEFG1234567890";
        private const string TEST_MESSAGE = "Test Message - {0}";
        /// <summary>
        /// Context key that a successful HandleException is expected to fill with the stored
        /// exception's id.
        /// </summary>
        private const string CONTEXT_EXCEPTION_ID = "Exception.OID";
        private const string FORMAT_EXCEPTION_ID = "Exception.OID = {0}";
        private const string SQL_EXCEPTION_WITH = "SELECT * FROM ExceptionLog WITH(NOLOCK) WHERE OID  = {1}";
        private const string SQL_CONTEXT_FOR = "SELECT * FROM ExceptionContexts WITH(NOLOCK) WHERE ExceptionID  = {1}";
        #endregion

        #region Member Variables
        /// <summary>
        /// Writer returned by EnableLogging in setup, kept so teardown can inspect its handlers.
        /// </summary>
        private ExceptionWriter i_Writer;
        #endregion

        #region NUnit Test Setup/TearDown
        [SetUp]
        public void Initialize()
        {
            Writer = ExceptionWriter.EnableLogging();
            // This handler is registered on the writer; the tests below also build their own
            // handlers and call them directly.
            Writer.AddHandler(new SQLLogHandler());
        }

        [TearDown]
        public void TearDown()
        {
            ExceptionWriter.DisableLogging();
            // After disabling, the kept writer must still report exactly one handler for
            // Severity.None, the one added in Initialize; otherwise MSG_INVALID_COUNT is shown.
            Assert.AreEqual(1, Writer.HandlersFor(Severity.None).Count, MSG_INVALID_COUNT);
        }
        #endregion

        #region Public Tests
        [Test]
        public void WriteExceptionTest()
        {
            // The handler is called directly, so these cases do not depend on the writer set up in
            // Initialize.
            SQLLogHandler handler = new SQLLogHandler();

            // Severity.None
            EnterpriseException exception = null;
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.None), Severity.None);
            exception.Source = EXCEPTION_SOURCE;
            // Two context pairs go in through AddContextItem so the stored exception carries
            // context; the later Hashtable case covers passing context through the constructor.
            exception.AddContextItem("Key1", "Value1");
            exception.AddContextItem("Key2", "Value2");
            handler.HandleException(exception);
            // Only the presence of the id is asserted; the stored row itself is not read back.
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));

            // Severity.Information
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.Information), Severity.Information);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));

            // Severity.Error
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.Error), Severity.Error);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));

            // Severity.Warning
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.Warning), Severity.Warning);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));

            // Severity.SkipEventLogEntry
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.SkipEventLogEntry), Severity.SkipEventLogEntry);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));

            // Should all work with a passed Hashtable as well
            Hashtable context = new Hashtable();
            context.Add("Parm1", "value1");
            context.Add("Parm2", "value2");
            context.Add("Parm3", "value3");
            context.Add("Parm4", "value4");
            Exception eventException = new Exception();
            exception = new EnterpriseException(String.Format(TEST_MESSAGE, Severity.None), eventException, Severity.None, context);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            Console.WriteLine(String.Format(FORMAT_EXCEPTION_ID, exception.Context[CONTEXT_EXCEPTION_ID].ToString()));
        }

        /// <summary>
        /// No handler is used here. The test writes the exception to standard error and rethrows
        /// it, and ExpectedException makes the test pass only if an ApplicationException escapes.
        /// </summary>
        [Test, ExpectedException(typeof(ApplicationException))]
        public void ThrowAndLogExceptionTest()
        {
            try
            {
                throw new ApplicationException("Application Exception");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                // A bare throw rethrows the same exception object with its stack trace intact.
                throw;
            }
        }

        [Test]
        public void TestLoggingWebException()
        {
            SQLLogHandler handler = new SQLLogHandler();

            // Severity.None
            WebException exception = null;
            // A WebException goes through the same single-argument HandleException and must
            // receive an id in the same way.
            exception = new WebException(String.Format(TEST_MESSAGE, Severity.None), Severity.None);
            exception.Source = EXCEPTION_SOURCE;
            handler.HandleException(exception);
            Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
        }

        [Test]
        public void TestWritingExceptionsWithRuntimeSetting()
        {
            SQLLogHandler handler = new SQLLogHandler();
            NameValueCollection runtimeSettings = new NameValueCollection();
            // ConnectionString holds the admin connection string set in the constructor; it
            // reaches the handler only through this runtime setting.
            runtimeSettings.Add(CXN_RUNTIME_SETTING, ConnectionString);

            Exception innerException = new ApplicationException("InnerException");
            try
            {
                // Throwing and catching gives the inner exception a stack trace and Source before
                // it is wrapped.
                throw innerException;
            }
            catch
            {
                EnterpriseException exception = new EnterpriseException("TestMessage", innerException, Severity.Information);
                // Stack capture and recursive logging are both on, so the inner message and stack
                // trace are part of what is handled.
                handler.HandleException(exception, true, true, runtimeSettings);
                Assert.IsNotNull(exception.Context[CONTEXT_EXCEPTION_ID]);
            }
        }
        #endregion

        #region Private Properties
        private ExceptionWriter Writer
        {
            get { return i_Writer; }
            set { i_Writer = value; }
        }
        #endregion


        #region Private Properties
        /// <summary>
        /// Reads the admin connection string on every access and throws
        /// ConfigurationErrorsException when the setting is missing.
        /// </summary>
        private string AdministrativeConnectionString
        {
            get
            {
                string cxn = ApplicationConfiguration.Settings[CONFIG_ADMIN_CONNECTION_STRING];
                if (cxn == null)
                    throw new ConfigurationErrorsException("Admin.ConnectionString setting is missing from configuartion file");

                return cxn;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The base class gets an empty string first; the real connection string is assigned
        /// immediately after.
        /// </summary>
        public SQLLogHandlerTests() : base(String.Empty)
        {
            ConnectionString = AdministrativeConnectionString;
        }
        #endregion
    }
}
