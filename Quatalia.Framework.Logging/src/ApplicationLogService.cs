namespace Quatalia.Framework.Logging
{
	#region Namespace Imports

	using System;
	using System.Configuration;
	using System.Collections;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using Quatalia.Framework.Configuration;
	using Quatalia.Framework.Domain.Exceptions;
	using Quatalia.Framework.Logging.Configuration;
	using Quatalia.Framework.Logging.Exceptions;
	using Quatalia.Framework.Persistence;

	#endregion

	/// <summary>
	/// Implements Application Logging Service.
	/// </summary>
	[Serializable]
	public class ApplicationLogService
	{
		#region Constants

		/// <summary>
		/// Constant for the connection string configuration setting.
		/// </summary>
		const string CONFIG_CONNECTION_STRING = "ConnectionString";

		/// <summary>
		/// Constant for the IsStarted flag when it is false.
		/// </summary>
		const bool SERVICE_IS_NOT_STARTED = false;

		/// <summary>
		/// Constant for name of ApplicationName property of the exception context.
		/// </summary>
		const string CONTEXT_APPLICATION_NAME = "ApplicationName";
	
		/// <summary>
		/// Constant for name of ApplicationVersion property of the exception context.
		/// </summary>
		const string CONTEXT_APPLICATION_VERSION = "ApplicationVersion";

		/// <summary>
		/// Constant for name of StartupParameters property of the exception context.
		/// </summary>
		const string CONTEXT_STARTUP_PARAMETERS = "StartupParameters";

		/// <summary>
		/// Constant for name of ApplicationInstance property of the exception context.
		/// </summary>
		const string CONTEXT_APPLICATION_INSTANCE = "ApplicationInstance";
		
		/// <summary>
		/// Constant for name of Key property of the exception context.
		/// </summary>
		const string CONTEXT_KEY = "Context.Key";
		
		/// <summary>
		/// Constant for name of Value property of the exception context.
		/// </summary>
		const string CONTEXT_VALUE = "Context.Value";
		
		/// <summary>
		/// Constant for name of HostName property of the exception context.
		/// </summary>
		const string CONTEXT_HOST_NAME = "HostName";

		#endregion

		#region Static Data Members
		
		/// <summary>
		/// Static Member that holds the Instance of the service.
		/// </summary>
		static ApplicationLogService c_Service;

		/// <summary>
		/// Static Member that flags whether or not the service has been started.
		/// </summary>
		static bool c_IsStarted;
		
		#endregion

		#region Startup and Shutdown
		
		/// <summary>
		/// Startup the Application Logging Service.
		/// </summary>
		public static ApplicationLogService Startup()
		{
			// Any failure while building the service, including the missing connection string
			// check in the constructor, lands in the catch below, so callers only ever see an
			// ApplicationLogServiceException with Critical severity.
			try
			{
				// Lock down instance creation to guarantee only one service
				// is properly started
				if (!primIsStarted)
				{
					// Double-checked locking on the type object: the outer test skips the lock
					// once started, and the inner test stops two threads that both passed the
					// outer test from each creating an instance.
					lock (typeof(ApplicationLogService))
					{
						if (!primIsStarted)
						{
							// Throws ConfigurationErrorsException when the ConnectionString
							// setting is absent or empty; the flag below is then never set.
							primService = new ApplicationLogService();
							// A constructor either returns an object or throws, so this comparison
							// is always true when reached.
							primIsStarted = (primService != null);
						}
					}
				}

				// Return Service Instance as Result
				return primService;
			}
			catch (Exception e)
			{
				// Unlock and clean up instance variables
				lock (typeof(ApplicationLogService))
				{
					// Reset both statics so the next Startup call or Service access retries
					// creation instead of returning a half-set state.
					primService = null;
					primIsStarted = SERVICE_IS_NOT_STARTED;
				}

				// Package exception for upstream consumption
				string msg = String.Format("Application Logging Service failed to start: {0}" , e.Message);
				// The original exception is kept as the inner exception; only its message is
				// copied into the new text.
				throw new ApplicationLogServiceException(msg, e, Severity.Critical);
			}
		}

		/// <summary>
		/// Shutdown the Logging Service.
		/// </summary>
		public static void Shutdown()
		{
			// Shutdown only drops the static reference and clears the flag; the broker held by the
			// old instance is not touched here.
			try
			{
				// Lock out for synchronized access
				lock (typeof(ApplicationLogService))
				{
					// After this, the next access to Service starts a new instance with a new
					// broker.
					primService = null;
					primIsStarted = SERVICE_IS_NOT_STARTED;
				}
			}
			catch
			{
				// There is nothing we can do if this fails
				// so eat any exceptions that occur
			}
		}
		#endregion

		
		#region Application and Session Registration
		
		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public long RegisterApplicationStartup()
		{
			// This reports the assembly that called this method, so the caller's name and
			// version are registered.
			return RegisterApplicationStartup(Assembly.GetCallingAssembly());
		}
		
		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="module">The module that is registering startup.</param>
		public long RegisterApplicationStartup(Assembly module)
		{
			// Startup parameters default to an empty string and the start time to local time now.
			return RegisterApplicationStartup(module, String.Empty, DateTime.Now);
		}
		
		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="module">The module that is registering startup.</param>
		/// <param name="startupParameters">The startip parameters that provided to the application module.</param>
		public long RegisterApplicationStartup(Assembly module, string startupParameters)
		{
			return RegisterApplicationStartup(module, startupParameters, DateTime.Now);
		}

		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="applicationName">The name of the application.</param>
		/// <param name="applicationVersion">The version of the application.</param>
		public long RegisterApplicationStartup(string applicationName, string applicationVersion)
		{
			// Host name comes from Environment.MachineName in the overload below.
			return RegisterApplicationStartup(applicationName, applicationVersion, String.Empty);
		}

		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="applicationName">The name of the application.</param>
		/// <param name="applicationVersion">The version of the application.</param>
		/// <param name="startupParameters">The startip parameters that provided to the application module.</param>
		public long RegisterApplicationStartup(string applicationName, string applicationVersion, string startupParameters)
		{
			// Get machine identification
			string machineName = Environment.MachineName;

			// Start time is local DateTime.Now, the same clock RegisterApplicationShutdown uses,
			// so both ends of an instance share one time base.
			return RegisterApplicationStartup(applicationName, applicationVersion, machineName, startupParameters, DateTime.Now);
		}

		/// <summary>
		/// Registers an application as just having completed shutting down.
		/// </summary>
		public void RegisterApplicationShutdown(long applicationInstance)
		{
			// Shutdown time is taken here, not passed in, so it always reflects when this call
			// ran.
			try
			{
				// The first use of Broker creates it from the current connection string setting;
				// later calls reuse it.
				Broker.RegisterApplicationShutdown(applicationInstance, DateTime.Now);
			}
			catch (Exception e)
			{
				// Package exception for upstream consumption
				string msg = String.Format("Application Logging Service failed to register Application Shutdown Event: {0}" , e.Message);
				ApplicationLogServiceException ex = new ApplicationLogServiceException(msg, e, Severity.Critical);
				// The instance id is attached so the failed shutdown can be traced back to its
				// startup record.
				ex.AddContextItem(CONTEXT_APPLICATION_INSTANCE, applicationInstance.ToString());
				throw ex;
			}
		}
		#endregion

		
		#region Application Context and Application Exception Registration
		
		/// <summary>
		/// Assigns a contect value to an application instance.
		/// </summary>
		public void SetApplicationContext(long applicationInstance, string contextKey, string contextValue)
		{
			try
			{
				// Key and value are passed through as given; null or empty values are not filtered
				// here.
				Broker.SetApplicationContext(applicationInstance, contextKey, contextValue);
			}
			catch (Exception e)
			{
				// Package exception for upstream consumption
				string msg = String.Format("Application Logging Service failed to set Application Context Item: {0}" , e.Message);
				// Severity is Critical, the same as startup and shutdown failures.
				ApplicationLogServiceException ex = new ApplicationLogServiceException(msg, e, Severity.Critical);
				ex.AddContextItem(CONTEXT_APPLICATION_INSTANCE, applicationInstance.ToString());
				// Key and value are recorded in the exception context so the failing pair is
				// visible in the log.
				ex.AddContextItem(CONTEXT_KEY, contextKey);
				ex.AddContextItem(CONTEXT_VALUE, contextValue);
				throw ex;
			}
		}

		/// <summary>
		/// Assigns a contect value to an application instance.
		/// </summary>
		public void SetApplicationContext(long applicationInstance, Hashtable context)
		{
			// Loop thru each item
			foreach(DictionaryEntry entry in context)
			{
				// Register with service
				if(entry.Key != null && entry.Value != null)
				{
					// Entries whose key or value is null are skipped; each remaining pair is
					// stored with a separate broker call, so a failure part way leaves the earlier
					// pairs stored.
					SetApplicationContext(applicationInstance, entry.Key.ToString(), entry.Value.ToString());
				}
			}
		}


		#endregion

		#region Get'ers and Set'ers
		
		/// <summary>
		/// Returns whether or not the service has been started.
		/// </summary>
		public bool IsStarted
		{
			// The flag is static, so every instance reports the same state; an instance kept after
			// Shutdown still reads false.
			get {return primIsStarted;}
		}

		/// <summary>
		/// Returns the logging service instance.
		/// </summary>
		public static ApplicationLogService Service
		{
			// Lazily starts the service on first access; a failed start surfaces here as an
			// ApplicationLogServiceException.
			get
			{
				// The unlocked read is only a shortcut; Startup rechecks the flag inside the lock.
				if (!primIsStarted)
				{
					Startup();
				}
				return primService;
			}
		}
		#endregion

		#region Helper Methods			
		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="applicationName">The name of the application.</param>
		/// <param name="applicationVersion">The version of the application.</param>
		/// <param name="hostName">The name of the host server.</param>
		/// <param name="startupParameters">The startip parameters that provided to the application module.</param>
		/// <param name="startTime">The date and time that the application was started.</param>
		private long RegisterApplicationStartup(string applicationName, string applicationVersion, string hostName, string startupParameters, DateTime startTime)
		{
			// Starts as PersistentModel.NEW_OID, but any broker failure throws, so a successful
			// call returns the broker's value.
			long retVal = PersistentModel.NEW_OID;
			try
			{
				retVal = Broker.RegisterApplicationStartup(applicationName, applicationVersion, hostName, startupParameters, startTime);
			}
			catch (Exception e)
			{
				// Package exception for upstream consumption
				string msg = String.Format("Application Logging Service failed to register Application Startup Event: {0}" , e.Message);
				ApplicationLogServiceException ex = new ApplicationLogServiceException(msg, e, Severity.Critical);
				// Name, version, host and parameters are all added so a failed registration can be
				// identified from the exception alone.
				ex.AddContextItem(CONTEXT_APPLICATION_NAME, applicationName);
				ex.AddContextItem(CONTEXT_APPLICATION_VERSION, applicationVersion);
				ex.AddContextItem(CONTEXT_HOST_NAME, hostName);
				ex.AddContextItem(CONTEXT_STARTUP_PARAMETERS, startupParameters);
				throw ex;
			}
			return retVal;
		}
		
		/// <summary>
		/// Registers an application as just having started.
		/// </summary>
		/// <param name="module">The module that is registering startup.</param>
		/// <param name="startupParameters">The startip parameters that provided to the application module.</param>
		/// <param name="startTime">The date and time that the application module was started.</param>
		private long RegisterApplicationStartup(Assembly module, string startupParameters, DateTime startTime)
		{
			// Obtain applicaton specific information
			string applicationName = module.GetName().Name;
			// A null version from GetName would throw NullReferenceException here, before the
			// broker is reached and outside its wrapping catch.
			string applicationVersion = module.GetName().Version.ToString();

			// Obtain machine identification
			string hostName = Environment.MachineName;

			return RegisterApplicationStartup(applicationName, applicationVersion, hostName, startupParameters, startTime);
		}
		
		#endregion

		#region Helper Boolean, String and Hashtable Properties
		
		/// <summary>
		/// Returns the value of the isStarted flag.
		/// </summary>
		private static bool primIsStarted
		{
			// Read and written outside the lock by IsStarted and Service; only creation and reset
			// take the lock.
			get {return c_IsStarted;}
			set {c_IsStarted = value;}
		}

		/// <summary>
		/// Brokers access to the service instance.
		/// </summary>
		private static ApplicationLogService primService
		{
			get {return c_Service;}
			set {c_Service = value;}
		}

		/// <summary>
		/// Provides access to the connection string setting in the configuration file.
		/// </summary>
		private string ConnectionString
		{
			get
			{
				// Read on every access, so a changed setting takes effect for a broker not yet
				// created.
				string retVal = ApplicationConfiguration.Settings[CONFIG_CONNECTION_STRING];

				// A missing setting becomes an empty string so the constructor can test one value
				// for both absent and blank.
				if(retVal == null)
				{
					retVal = string.Empty;
				}
				
				return retVal;
			}
		}
		#endregion

		#region Helper Properties

		/// <summary>
		/// Provides access to the broker instance.
		/// </summary>
		private ApplicationLogBroker Broker
		{
			get
			{
				// Created on first use, not in the constructor, with no lock, so two threads on
				// one instance may each create a broker and the last assignment wins.
				if(primBroker == null)
				{
					primBroker = new ApplicationLogBroker(this.ConnectionString);
				}
				
				return primBroker;
			}
		}

		/// <summary>
		/// Instance variable for the broker
		/// </summary>
		private ApplicationLogBroker primBroker
		{
			get {return i_Broker;}
			set {i_Broker = value;}
		}
		#endregion

		#region Instance Data Members

		/// <summary>
		/// Instance data member that holds the Broker that exposes the
		/// database framework that can be used generically to store
		/// errors and application level activity.
		/// </summary>
		private ApplicationLogBroker i_Broker;
		
		#endregion

		#region Constructor
		
		/// <summary>
		/// Constructor.
		/// </summary>
		private ApplicationLogService()
		{
			// Verfiy required configuration setting is there
			if(this.ConnectionString == string.Empty)
			{
				// Thrown only when the setting is missing or empty; Startup wraps it in an
				// ApplicationLogServiceException.
				throw new ConfigurationErrorsException("Connection string configuration setting is missing");
			}
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static ApplicationLogService()
		{
			// Sets the statics to the same values they already hold by default.
			primIsStarted = SERVICE_IS_NOT_STARTED;
			primService = null;
		}

		#endregion
	}
}
