// Stand-in for the ADAM security web service (and the organizational hierarchy service) that the
// ADAM security provider and OrganizationalService call: a SOAP 1.1 document/literal server on
// 127.0.0.1 that answers each operation from its own data file (ADAMSecurityData.xml).
// Start: mono bin/ADAMSecurityService.exe <port> [data file]   (scripts/test.sh does this).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace ADAMSecurityService
{
	public static class Program
	{
		private const string NS = "urn:quatalia:security";
		private const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string ERROR_INVALID_CALLER = "Invalid AccessKey/CallingAppGuid combination.";

		private static XmlDocument Data;

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
			string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ADAMSecurityData.xml");
			Data = new XmlDocument();
			Data.Load(dataFile);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			Console.WriteLine("ADAM security stand-in listening on http://127.0.0.1:{0}/", port);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try { Answer(context); }
				catch (Exception e) { Console.Error.WriteLine(e); }
				finally { context.Response.Close(); }
			}
		}

		private static void Answer(HttpListenerContext context)
		{
			XmlDocument request = new XmlDocument();
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				request.LoadXml(reader.ReadToEnd());
			XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
			ns.AddNamespace("soap", SOAP_NS);
			XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);

			string body;
			int status = 200;
			try
			{
				string result = Dispatch(call);
				body = string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response>", call.LocalName, NS, Escape(result));
			}
			catch (Exception e)
			{
				status = 500;
				body = string.Format("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{0}</faultstring></soap:Fault>", Escape(e.Message));
			}

			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP_NS + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private static string Dispatch(XmlElement call)
		{
			Func<string, string> arg = name => { XmlNode n = call.SelectSingleNode("*[local-name()='" + name + "']"); return n == null ? string.Empty : n.InnerText; };

			if (call.LocalName == "GetOrganizationalHierarchy")
				return Data.SelectSingleNode("/SecurityData/Hierarchy/OrganizationalUnit").OuterXml;

			if (Caller(arg("accessKey"), arg("callingAppGuid")) == null)
				return Error(ERROR_INVALID_CALLER);

			switch (call.LocalName)
			{
				case "AuthenticateUser":
				{
					XmlElement user = UserNamed(arg("upn"));
					if (user == null) return UserNotFound(arg("upn"));
					return string.Format("<Result Value=\"{0}\" />", PasswordMatches(user, arg("password")));
				}
				case "GetUserRoles":
				{
					XmlElement user = UserNamed(arg("upn"));
					if (user == null) return UserNotFound(arg("upn"));
					if (!PasswordMatches(user, arg("password")))
						return string.Format("<User IsAuthenticated=\"{0}\" />", bool.FalseString);
					return UserXml(user, ApplicationNamed(arg("applicationName")));
				}
				case "GetApplicationRoles":
				{
					XmlElement application = ApplicationNamed(arg("applicationName"));
					if (application == null) return Error("Application not found: " + arg("applicationName"));
					StringBuilder roles = new StringBuilder();
					foreach (XmlElement role in application.SelectNodes("Role"))
						roles.AppendFormat("<Role Name=\"{0}\" />", Escape(role.GetAttribute("Name")));
					return string.Format("<Applications><Application Name=\"{0}\" GUID=\"{1}\"><Roles>{2}</Roles></Application></Applications>",
						Escape(application.GetAttribute("Name")), application.GetAttribute("GUID"), roles);
				}
				case "GetUsersInRole":
				{
					StringBuilder users = new StringBuilder();
					XmlElement application = ApplicationNamed(arg("applicationName"));
					if (application != null)
					{
						string roleName = application.GetAttribute("Name") + "-" + arg("roleName");
						foreach (XmlElement user in Data.SelectNodes("/SecurityData/Users/User"))
							foreach (XmlElement grant in user.SelectNodes("Grant"))
								if (grant.GetAttribute("Role") == roleName && grant.GetAttribute("Facility") == arg("hspCode"))
									users.Append(UserAttributesXml(user, true));
					}
					return "<Users>" + users + "</Users>";
				}
				case "Logout":
				{
					if (UserNamed(arg("upn")) == null) return UserNotFound(arg("upn"));
					return "<Result Value=\"True\" />";
				}
				case "GetUserWithGuid":
				{
					StringBuilder users = new StringBuilder();
					foreach (XmlElement user in Data.SelectNodes("/SecurityData/Users/User"))
						if (string.Equals(user.GetAttribute("GUID"), arg("userGuid"), StringComparison.OrdinalIgnoreCase))
							users.Append(UserAttributesXml(user, true));
					return "<Users>" + users + "</Users>";
				}
				case "GetLegacyUser":
				{
					XmlElement user = UserNamed(arg("upn"));
					if (user == null) return UserNotFound(arg("upn"));
					if (!PasswordMatches(user, arg("password"))) return Error("Invalid user credentials: " + arg("upn"));
					XmlElement legacy = (XmlElement)user.SelectSingleNode("Legacy[@Application=" + Literal(arg("legacyApplicationName")) + "]");
					if (legacy == null) return Error("No legacy credentials for application: " + arg("legacyApplicationName"));
					return string.Format("<Credentials Application=\"{0}\" UserName=\"{1}\" Password=\"{2}\" />",
						Escape(legacy.GetAttribute("Application")), Escape(legacy.GetAttribute("UserName")), Escape(legacy.GetAttribute("Password")));
				}
			}
			throw new InvalidOperationException("Unknown operation " + call.LocalName);
		}

		/// <summary>
		/// The calling application whose access key and GUID both match, or null.
		/// </summary>
		private static XmlElement Caller(string accessKey, string callingAppGuid)
		{
			if (accessKey.Length == 0 || callingAppGuid.Length == 0) return null;
			return (XmlElement)Data.SelectSingleNode("/SecurityData/Applications/Application[@AccessKey=" + Literal(accessKey) + " and @GUID=" + Literal(callingAppGuid) + "]");
		}

		private static XmlElement ApplicationNamed(string name)
		{
			return (XmlElement)Data.SelectSingleNode("/SecurityData/Applications/Application[@Name=" + Literal(name) + "]");
		}

		private static XmlElement UserNamed(string upn)
		{
			foreach (XmlElement user in Data.SelectNodes("/SecurityData/Users/User"))
				if (string.Equals(user.GetAttribute("UPN"), upn, StringComparison.OrdinalIgnoreCase)) return user;
			return null;
		}

		private static bool PasswordMatches(XmlElement user, string password)
		{
			return user.GetAttribute("Password") == password;
		}

		/// <summary>
		/// The user with the roles granted in the application, each with the facilities it is granted at.
		/// </summary>
		private static string UserXml(XmlElement user, XmlElement application)
		{
			StringBuilder applications = new StringBuilder();
			if (application != null)
			{
				StringBuilder roles = new StringBuilder();
				foreach (XmlElement role in application.SelectNodes("Role"))
				{
					StringBuilder facilities = new StringBuilder();
					foreach (XmlElement grant in user.SelectNodes("Grant[@Role=" + Literal(role.GetAttribute("Name")) + "]"))
					{
						XmlElement facility = (XmlElement)Data.SelectSingleNode("/SecurityData/Hierarchy//Facility[@Code=" + Literal(grant.GetAttribute("Facility")) + "]");
						facilities.AppendFormat("<Facility HspCode=\"{0}\" FacilityID=\"\" FullName=\"{1}\" OrgTypeCD=\"\" Status=\"ACTIV\" />",
							Escape(grant.GetAttribute("Facility")), facility == null ? string.Empty : Escape(facility.GetAttribute("Name")));
					}
					if (facilities.Length > 0)
						roles.AppendFormat("<Role AppRoleID=\"\" AppID=\"\" Name=\"{0}\" GUID=\"\"><Facilities>{1}</Facilities></Role>", Escape(role.GetAttribute("Name")), facilities);
				}
				applications.AppendFormat("<Application Name=\"{0}\" GUID=\"{1}\"><Roles>{2}</Roles></Application>",
					Escape(application.GetAttribute("Name")), application.GetAttribute("GUID"), roles);
			}
			return UserAttributesXml(user, false) + "<Applications>" + applications + "</Applications></User>";
		}

		private static string UserAttributesXml(XmlElement user, bool close)
		{
			return string.Format("<User IsAuthenticated=\"{0}\" UPN=\"{1}\" EmployeeId=\"{2}\" FirstName=\"{3}\" MiddleName=\"{4}\" LastName=\"{5}\" Email=\"{6}\" GUID=\"{7}\" StatusCD=\"ACTIVE\"{8}>",
				bool.TrueString, Escape(user.GetAttribute("UPN")), Escape(user.GetAttribute("EmployeeId")), Escape(user.GetAttribute("FirstName")),
				Escape(user.GetAttribute("MiddleName")), Escape(user.GetAttribute("LastName")), Escape(user.GetAttribute("Email")),
				user.GetAttribute("GUID"), close ? " /" : string.Empty);
		}

		private static string UserNotFound(string upn)
		{
			return Error("User not found in AD: " + upn);
		}

		private static string Error(string message)
		{
			return string.Format("<Result Value=\"false\" ErrType=\"LogicalError\" ErrMsg=\"{0}\" ></Result>", Escape(message));
		}

		/// <summary>
		/// An XPath string literal (no name that arrives holds an apostrophe).
		/// </summary>
		private static string Literal(string text)
		{
			return "'" + text + "'";
		}

		private static string Escape(string text)
		{
			return System.Security.SecurityElement.Escape(text);
		}
	}
}
