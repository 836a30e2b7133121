using System;
using System.Xml;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Configuration.Exceptions;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;
using Quatalia.Framework.Domain.Security.Exceptions;
using Quatalia.Framework.Security;
using SecurityService = Quatalia.Framework.SecurityProviders.ADAMSecurityService.SecurityService;

namespace Quatalia.Framework.SecurityProviders
{
	/// <summary>
	/// Security provider over the ADAM security web service. Calls that name no application are
	/// made as the configured calling application (ADAMAccessKey, ADAMApplicationGUID); an error
	/// document from the service becomes a SecurityException with its message.
	/// </summary>
	[Serializable]
	public class ADAMProvider : ISecurityProvider
	{
		#region Constants

		private const string CONFIG_URL = "ADAM.SecurityService.URL";
		private const string CONFIG_ACCESS_KEY = "ADAMAccessKey";
		private const string CONFIG_APPLICATION_GUID = "ADAMApplicationGUID";

		#endregion

		#region ISecurityProvider Members

		public bool HasUserWith(string upn, string password)
		{
			XmlElement result = Checked(ConstructADAMSecurityService().AuthenticateUser(AccessKey, ApplicationGuid, upn, password));
			return bool.Parse(result.GetAttribute("Value"));
		}

		/// <summary>
		/// The user's credentials for the legacy application: a Credentials element (UserName, Password).
		/// </summary>
		public string LegacyUserWith(string upn, string password, string legacyApplicationName)
		{
			return Checked(ConstructADAMSecurityService().GetLegacyUser(AccessKey, ApplicationGuid, upn, password, legacyApplicationName)).OuterXml;
		}

		/// <summary>
		/// A user without a UPN has no session to end.
		/// </summary>
		public void Logout(User user)
		{
			if (string.IsNullOrEmpty(user.UPN)) return;
			Checked(ConstructADAMSecurityService().Logout(AccessKey, ApplicationGuid, user.UPN));
		}

		public string RolesFor(Application application, string upn, string password)
		{
			return Checked(ConstructADAMSecurityService().GetUserRoles(application.AccessKey, application.ApplicationGUID, application.Name, upn, password)).OuterXml;
		}

		public string RolesFor(Application application)
		{
			return Checked(ConstructADAMSecurityService().GetApplicationRoles(application.AccessKey, application.ApplicationGUID, application.Name)).OuterXml;
		}

		public string UsersIn(Application application, Role role, Facility facililty)
		{
			return Checked(ConstructADAMSecurityService().GetUsersInRole(application.AccessKey, application.ApplicationGUID, application.Name, role.Name, facililty.Code)).OuterXml;
		}

		/// <summary>
		/// Null when no user has the GUID.
		/// </summary>
		public User UserWith(Guid directoryGuid)
		{
			XmlElement userElement = (XmlElement)Checked(ConstructADAMSecurityService().GetUserWithGuid(AccessKey, ApplicationGuid, directoryGuid.ToString())).SelectSingleNode("User");
			if (userElement == null) return null;

			User user = new User(long.Parse(userElement.GetAttribute("EmployeeId")), userElement.GetAttribute("FirstName"), userElement.GetAttribute("LastName"));
			user.UPN = userElement.GetAttribute("UPN");
			user.GUID = userElement.GetAttribute("GUID");
			user.Guid = directoryGuid;
			return user;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Throws SettingIsNotAvailableException when the setting is missing.
		/// </summary>
		public string ConfigurationSetting(string key)
		{
			string value = ApplicationConfiguration.Settings[key];
			if (value == null) throw new SettingIsNotAvailableException(key);
			return value;
		}

		public SecurityService ConstructADAMSecurityService()
		{
			SecurityService service = new SecurityService();
			service.Url = ConfigurationSetting(CONFIG_URL);
			return service;
		}

		/// <summary>
		/// The service's answer as XML; a Result element with an ErrType is its error.
		/// </summary>
		private XmlElement Checked(string answer)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(answer);
			XmlElement root = document.DocumentElement;
			if (root.LocalName == "Result" && root.HasAttribute("ErrType"))
				throw new SecurityException(root.GetAttribute("ErrMsg"), Severity.Severe);
			return root;
		}

		#endregion

		#region Properties

		private string AccessKey
		{
			get { return ConfigurationSetting(CONFIG_ACCESS_KEY); }
		}

		private string ApplicationGuid
		{
			get { return ConfigurationSetting(CONFIG_APPLICATION_GUID); }
		}

		#endregion
	}
}
