/*
 * Answers security questions for one application by calling an ISecurityProvider, whose answers
 * are XML strings that are parsed here into User, Role and Facility objects. The application is a
 * static property shared by every instance, and UserWith, UsersIn and RolesFor throw until it is
 * set. UserWith resolves facilities through OrganizationalService's cached hierarchy and stores
 * the login on the user under a fixed credentials context. LegacyCredentialsFor(User, ...) reads
 * that context back, so it only works on a user that came from UserWith. UsersIn lists are cached
 * per application, role and facility.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using System.Xml;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Security.Exceptions;
using Quatalia.Framework.OrganizationalHierarchyService;

namespace Quatalia.Framework.Security
{
	/// <summary>
	/// The application's security: authenticates users and gives them their roles per facility
	/// and credentials, through a security provider (by default the one the settings
	/// SecurityService.Provider.Path and SecurityService.Provider.Class name).
	/// </summary>
	[Serializable]
	public class SecurityService
	{
		#region Constants

		/// <summary>
		/// For example, application "App", role "Admin" and facility code "F1" give the key
		/// "App.UsersIn.Admin.F1".
		/// </summary>
		private const string CACHE_KEY_USERS_IN = "{0}.UsersIn.{1}.{2}";	// "<app.Name>.UsersIn.<roleName>.<facilityOrgCode>"
		private const string CONFIG_CACHE_TIMEOUT = "SecurityService.CacheExpirationTimeout";
		private const string CONFIG_PROVIDER_PATH = "SecurityService.Provider.Path";
		private const string CONFIG_PROVIDER_CLASS = "SecurityService.Provider.Class";
		/// <summary>
		/// The same context is used when credentials are stored and when they are looked up, so
		/// both sides must keep using it.
		/// </summary>
		private const string CREDENTIALS_CONTEXT = "SecurityService.Context";
		private const long DEFAULT_TIMEOUT = 600;

		private const string ERROR_NO_APPLICATION = "No application is set for the security service.";
		private const string ERROR_NO_UPN = "A user name (UPN) is required.";
		private const string ERROR_NO_PASSWORD = "A password is required.";
		private const string ERROR_NO_ROLE = "A role with a name is required.";
		private const string ERROR_NO_FACILITY = "A facility with a code is required.";

		#endregion

		#region Properties

		/// <summary>
		/// The application whose roles and users the service answers for.
		/// </summary>
		public static Application ApplicationService
		{
			// The value is static, so setting it changes the application for every SecurityService
			// instance at once.
			get { return c_ApplicationService; }
			set { c_ApplicationService = value; }
		}

		public Application Application
		{
			get { return ApplicationService; }
		}

		public ISecurityProvider Provider
		{
			get { return i_Provider; }
		}

		private long CacheTimeout
		{
			get
			{
				long timeout = DEFAULT_TIMEOUT;
				// This is read again on every cache insert, so a changed setting applies to the
				// next insert.
				long.TryParse(ApplicationConfiguration.Settings[CONFIG_CACHE_TIMEOUT], out timeout);
				return timeout;
			}
		}

		#endregion

		#region Methods

		public bool AuthenticateUser(string upn, string password)
		{
			// Empty or null values throw a SecurityException with Severity.Warning before the
			// provider is called.
			CheckCredentials(upn, password);
			return Provider.HasUserWith(upn, password);
		}

		/// <summary>
		/// The user with the roles the application gives them at each facility (the application's
		/// own role of a name where it has one, with its privileges), and the UPN and
		/// password as the application's credentials; null when the password is wrong.
		/// </summary>
		public User UserWith(string upn, string password)
		{
			CheckApplication();
			CheckCredentials(upn, password);
			// The hierarchy is fetched, or read from the cache, before authentication, even when
			// the password later proves wrong.
			OrganizationalUnit hierarchy = OrganizationalService.Service.GetOrganizationalHierarchy();

			XmlElement userElement = DocumentFrom(Provider.RolesFor(Application, upn, password));
			// The comparison is exact against "True", so any other spelling or a missing attribute
			// returns null.
			if (userElement.GetAttribute("IsAuthenticated") != bool.TrueString) return null;

			User user = UserFrom(userElement);
			// The UPN the user logged in with replaces the UPN read from the XML.
			user.UPN = upn;
			// Only roles under the Application element whose Name matches the current application
			// are read; Literal quotes the name for the XPath test.
			foreach (XmlElement roleElement in userElement.SelectNodes("Applications/Application[@Name=" + Literal(Application.Name) + "]/Roles/Role"))
			{
				string roleName = RoleNameFrom(roleElement.GetAttribute("Name"));
				// The application's own Role is preferred because it carries its privileges;
				// otherwise a bare Role holding only the name is used.
				Role role = Application.RoleWith(roleName);
				if (role == null) role = new Role(roleName);
				foreach (XmlElement facilityElement in roleElement.SelectNodes("Facilities/Facility"))
				{
					string code = facilityElement.GetAttribute("HspCode");
					// A code missing from the hierarchy, or naming a non-facility unit, falls back
					// to a new Facility from the XML. A role listing two facilities gives two
					// RoleRelationship entries.
					Facility facility = hierarchy.UnitWith(code) as Facility;
					if (facility == null) facility = new Facility(code, facilityElement.GetAttribute("FullName"));
					user.AddRelationship(new RoleRelationship(user, role, facility));
				}
			}
			// LegacyCredentialsFor(User, ...) later reads these back by the application name and
			// this context.
			user.AddCredentials(Application.Name, new Credentials(upn, password), CREDENTIALS_CONTEXT);
			return user;
		}

		public User UserWith(Guid guid)
		{
			return Provider.UserWith(guid);
		}

		/// <summary>
		/// The users holding the role at the facility, kept in HttpRuntime.Cache.
		/// </summary>
		public ArrayList UsersIn(Role role, Facility facility)
		{
			CheckApplication();
			if (role == null || string.IsNullOrEmpty(role.Name)) throw new SecurityException(ERROR_NO_ROLE, Severity.Warning);
			if (facility == null || string.IsNullOrEmpty(facility.Code)) throw new SecurityException(ERROR_NO_FACILITY, Severity.Warning);

			string key = string.Format(CACHE_KEY_USERS_IN, Application.Name, role.Name, facility.Code);
			ArrayList users = HttpRuntime.Cache[key] as ArrayList;
			// A hit returns the cached ArrayList object itself, so every caller shares that list
			// until it expires.
			if (users == null)
			{
				users = new ArrayList();
				// The descendant-or-self axis finds User elements whether the root is a User
				// element or they are nested at any depth.
				foreach (XmlElement userElement in DocumentFrom(Provider.UsersIn(Application, role, facility)).SelectNodes("descendant-or-self::User"))
				{
					users.Add(UserFrom(userElement));
				}
				HttpRuntime.Cache.Insert(key, users, null, DateTime.Now.AddSeconds(CacheTimeout), Cache.NoSlidingExpiration);
			}
			return users;
		}

		/// <summary>
		/// The application's roles, named without the "&lt;application name&gt;-" prefix.
		/// </summary>
		public ICollection RolesFor()
		{
			CheckApplication();
			ArrayList roles = new ArrayList();
			foreach (XmlElement roleElement in DocumentFrom(Provider.RolesFor(Application)).SelectNodes("descendant-or-self::Application[@Name=" + Literal(Application.Name) + "]/Roles/Role"))
			{
				roles.Add(new Role(RoleNameFrom(roleElement.GetAttribute("Name"))));
			}
			return roles;
		}

		/// <summary>
		/// The user's credentials for a legacy application (UserName, Password).
		/// </summary>
		public Hashtable LegacyCredentialsFor(string upn, string password, string legacyApplicationName)
		{
			CheckCredentials(upn, password);
			XmlElement credentials = DocumentFrom(Provider.LegacyUserWith(upn, password, legacyApplicationName));
			Hashtable result = new Hashtable();
			// A missing attribute yields an empty string, not null.
			result["UserName"] = credentials.GetAttribute("UserName");
			result["Password"] = credentials.GetAttribute("Password");
			return result;
		}

		/// <summary>
		/// Adds the legacy application's credentials to a user that UserWith gave.
		/// </summary>
		public User LegacyCredentialsFor(User user, string legacyApplicationName)
		{
			// Token holds the password UserWith stored, which is passed on to the provider as the
			// password.
			Credentials context = user.CredentialsFor(Application.Name, CREDENTIALS_CONTEXT);
			Hashtable credentials = LegacyCredentialsFor(context.UserName, context.Token, legacyApplicationName);
			// The legacy credentials are stored under the legacy application's name with the same
			// context.
			user.AddCredentials(legacyApplicationName, new Credentials((string)credentials["UserName"], (string)credentials["Password"]), CREDENTIALS_CONTEXT);
			return user;
		}

		public void Logout(User user)
		{
			Provider.Logout(user);
		}

		#endregion

		#region Private Methods

		private void CheckApplication()
		{
			if (Application == null) throw new SecurityException(ERROR_NO_APPLICATION, Severity.Warning);
		}

		private void CheckCredentials(string upn, string password)
		{
			if (string.IsNullOrEmpty(upn)) throw new SecurityException(ERROR_NO_UPN, Severity.Warning);
			if (string.IsNullOrEmpty(password)) throw new SecurityException(ERROR_NO_PASSWORD, Severity.Warning);
		}

		private XmlElement DocumentFrom(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return document.DocumentElement;
		}

		private User UserFrom(XmlElement userElement)
		{
			long employeeId;
			// A missing or non-numeric EmployeeId leaves employeeId at 0.
			long.TryParse(userElement.GetAttribute("EmployeeId"), out employeeId);
			User user = new User(employeeId, userElement.GetAttribute("FirstName"), userElement.GetAttribute("LastName"));
			user.UPN = userElement.GetAttribute("UPN");
			user.GUID = userElement.GetAttribute("GUID");
			return user;
		}

		private string RoleNameFrom(string name)
		{
			string prefix = Application.Name + "-";
			// With application "App", "App-Admin" becomes "Admin", while "Other-Admin" is kept
			// whole.
			return name.StartsWith(prefix) ? name.Substring(prefix.Length) : name;
		}

		private static string Literal(string text)
		{
			// This builds an XPath string literal: text with an apostrophe is wrapped in double
			// quotes, so "O'Neil" becomes "O'Neil" in double quotes; other text is wrapped in
			// single quotes.
			return text.Contains("'") ? "\"" + text + "\"" : "'" + text + "'";
		}

		/// <summary>
		/// The provider the settings name: the assembly file (beside this one) and the class.
		/// </summary>
		private static ISecurityProvider DefaultProvider()
		{
			string path = ApplicationConfiguration.RationalizedPathNamed(CONFIG_PROVIDER_PATH);
			// CreateInstance reads the class setting as a full type name and returns null when the
			// assembly has no such type, which leaves the service with a null provider.
			return (ISecurityProvider)Assembly.LoadFrom(path).CreateInstance(ApplicationConfiguration.Settings[CONFIG_PROVIDER_CLASS]);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Each parameterless construction looks up the provider through the settings; the other
		/// constructor lets the caller supply one.
		/// </summary>
		public SecurityService() : this(DefaultProvider()) { }

		public SecurityService(ISecurityProvider provider)
		{
			i_Provider = provider;
		}

		#endregion

		#region Member Variables

		private static Application c_ApplicationService;
		private ISecurityProvider i_Provider;

		#endregion
	}
}
