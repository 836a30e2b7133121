using System;

using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Security;

namespace Quatalia.Framework.Security
{
	/// <summary>
	/// A source of users and roles for SecurityService (the ADAM security web service, the directory).
	/// Roles and users come back as the providers' XML documents.
	/// </summary>
	public interface ISecurityProvider
	{
		bool HasUserWith(string upn, string password);

		string LegacyUserWith(string upn, string password, string legacyApplicationName);

		void Logout(User user);

		string RolesFor(Application application, string upn, string password);

		string RolesFor(Application application);

		string UsersIn(Application application, Role role, Facility facililty);

		User UserWith(Guid directoryGuid);
	}
}
