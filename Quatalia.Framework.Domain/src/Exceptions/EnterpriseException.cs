/*
 * Carries a severity, a context table and a snapshot of the runtime environment for each framework
 * exception. Every public constructor ends in the four-argument one, which defaults to
 * Severity.Low. That constructor merges an inner EnterpriseException's severity and context, then
 * adds the caller's context, then records the identities, app domain, machine and time. The
 * serialization constructor and GetObjectData read and write the same eight named values, so a key
 * renamed on one side breaks the round trip. AssemblyName is not filled in automatically;
 * DetermineAssemblyName computes it once the exception has been thrown.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;

namespace Quatalia.Framework.Domain.Exceptions
{
	/// <summary>
	/// The base exception of the framework: it carries a <c>Severity</c>, a table of
	/// contextual information and the runtime environment it was raised in.
	/// </summary>
	[Serializable]
	public class EnterpriseException : ApplicationException
	{
		#region Constructors

		/// <summary>
		/// Empty message, Severity.Low, no inner exception and no context.
		/// </summary>
		public EnterpriseException() : this(string.Empty)
		{
		}

		public EnterpriseException(string message) : this(message, Severity.Low)
		{
		}

		public EnterpriseException(string message, Severity severity) : this(message, severity, null)
		{
		}

		public EnterpriseException(string message, Severity severity, Hashtable context) : this(message, null, severity, context)
		{
		}

		public EnterpriseException(string message, Exception innerException) : this(message, innerException, Severity.Low)
		{
		}

		public EnterpriseException(string message, Exception innerException, Severity severity) : this(message, innerException, severity, null)
		{
		}

		public EnterpriseException(string message, Exception innerException, Severity severity, Hashtable context) : base(message, innerException)
		{
			i_Severity = severity;

			// Only an inner EnterpriseException contributes; other inner exceptions are kept by
			// the base class alone.
			EnterpriseException inner = innerException as EnterpriseException;
			if (inner != null)
			{
				// The greater Severity value of the two wins.
				if (inner.Severity > i_Severity) i_Severity = inner.Severity;
				foreach (DictionaryEntry entry in inner.i_Context) AddContextItem(entry);
			}

			if (context != null)
			{
				// The caller's context is merged after the inner context, so on a duplicate key
				// the caller's value replaces the inner one.
				foreach (DictionaryEntry entry in context) AddContextItem(entry);
			}

			// This snapshot is taken when the exception is constructed, not when it is thrown;
			// Timestamp is local time.
			i_WindowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			i_ThreadIdentity = Thread.CurrentPrincipal.Identity.Name;
			i_AppDomainName = AppDomain.CurrentDomain.FriendlyName;
			i_Server = Environment.MachineName;
			i_Timestamp = DateTime.Now;
		}

		protected EnterpriseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// GetValue and GetString throw SerializationException when a name written by
			// GetObjectData is missing.
			i_Severity = (Severity) info.GetValue("Severity", typeof(Severity));
			i_Context = (Hashtable) info.GetValue("Context", typeof(Hashtable));
			i_WindowsIdentity = info.GetString("WindowsIdentity");
			i_ThreadIdentity = info.GetString("ThreadIdentity");
			i_AppDomainName = info.GetString("AppDomainName");
			i_AssemblyName = info.GetString("AssemblyName");
			i_Server = info.GetString("Server");
			i_Timestamp = info.GetDateTime("Timestamp");
		}

		#endregion

		#region Accessors

		public Severity Severity
		{
			get { return i_Severity; }
			set { i_Severity = value; }
		}

		/// <summary>
		/// A copy of the contextual information; items are added and removed through
		/// <c>AddContextItem</c> and <c>RemoveContextItem</c>.
		/// </summary>
		public Hashtable Context
		{
			// Clone is shallow: the table is new but keys and values are shared, so adding to or
			// removing from it leaves this exception's context unchanged.
			get { return (Hashtable) i_Context.Clone(); }
		}

		public string WindowsIdentity
		{
			get { return i_WindowsIdentity; }
		}

		public string ThreadIdentity
		{
			get { return i_ThreadIdentity; }
		}

		public string AppDomainName
		{
			get { return i_AppDomainName; }
		}

		public string AssemblyName
		{
			get { return i_AssemblyName; }
			set { i_AssemblyName = value; }
		}

		public string Server
		{
			get { return i_Server; }
			set { i_Server = value; }
		}

		public DateTime Timestamp
		{
			get { return i_Timestamp; }
			set { i_Timestamp = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a pair to the context; a null key or a null value is ignored.
		/// </summary>
		public void AddContextItem(object key, object value)
		{
			if (key == null || value == null) return;
			// A key that is already present has its value replaced.
			i_Context[key] = value;
		}

		public void AddContextItem(DictionaryEntry entry)
		{
			AddContextItem(entry.Key, entry.Value);
		}

		public void RemoveContextItem(object key)
		{
			// Null keys are skipped, since Hashtable.Remove throws on a null key.
			if (key != null) i_Context.Remove(key);
		}

		/// <summary>
		/// The name of the assembly whose method threw this exception; empty until it is thrown.
		/// </summary>
		public string DetermineAssemblyName()
		{
			// TargetSite stays null until the exception has been thrown.
			if (TargetSite == null) return string.Empty;
			// Assembly.ToString gives the full display name, including version and culture.
			return TargetSite.DeclaringType.Assembly.ToString();
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Severity", i_Severity);
			info.AddValue("Context", i_Context);
			info.AddValue("WindowsIdentity", i_WindowsIdentity);
			info.AddValue("ThreadIdentity", i_ThreadIdentity);
			info.AddValue("AppDomainName", i_AppDomainName);
			info.AddValue("AssemblyName", i_AssemblyName);
			info.AddValue("Server", i_Server);
			info.AddValue("Timestamp", i_Timestamp);
		}

		#endregion

		#region Instance members

		private Severity i_Severity;
		private Hashtable i_Context = new Hashtable();
		private string i_WindowsIdentity;
		private string i_ThreadIdentity;
		private string i_AppDomainName;
		/// <summary>
		/// Starts empty rather than null, so GetObjectData always writes a string value.
		/// </summary>
		private string i_AssemblyName = string.Empty;
		private string i_Server;
		private DateTime i_Timestamp;

		#endregion
	}
}
