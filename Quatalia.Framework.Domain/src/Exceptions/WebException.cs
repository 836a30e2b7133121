using System;
using System.Web;

namespace Quatalia.Framework.Domain.Exceptions
{
	/// <summary>
	/// An exception raised while serving a web request: it records the user and the session of
	/// the request, which the SQL log handler stores with it.
	/// </summary>
	[Serializable]
	public class WebException : EnterpriseException
	{
		#region Member Variables
		private string i_User;
		private string i_SessionID;
		#endregion

		#region Constructors
		/// <summary>
		/// Takes the user and session from the current request, when there is one.
		/// </summary>
		public WebException(string message, Severity severity) : base(message, severity)
		{
			HttpContext context = HttpContext.Current;
			if (context != null)
			{
				if (context.User != null)
				{
					User = context.User.Identity.Name;
				}
				if (context.Session != null)
				{
					SessionID = context.Session.SessionID;
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The name of the user of the request.
		/// </summary>
		public string User
		{
			get { return i_User; }
			set { i_User = value; }
		}

		/// <summary>
		/// The session identifier of the request.
		/// </summary>
		public string SessionID
		{
			get { return i_SessionID; }
			set { i_SessionID = value; }
		}
		#endregion
	}
}
