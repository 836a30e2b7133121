/*
 * Client proxy for a SOAP web service. Each public method packs its arguments, in signature order,
 * into an object array and passes it with the operation name to SoapHttpClientProtocol.Invoke,
 * then casts the first element of the returned array to string. The SoapDocumentMethod attributes
 * build each SOAPAction from the namespace plus the operation name and wrap the request and
 * response in elements of that namespace, using literal encoding. Url is not set here, so the
 * caller must supply it before any call, as ADAMProvider does. Every call is a synchronous HTTP
 * round trip.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Quatalia.Framework.SecurityProviders.ADAMSecurityService
{
	/// <summary>
	/// Proxy of the ADAM security web service (SOAP, document/literal). Every operation answers an
	/// XML document as text; a failure is a Result element carrying ErrType and ErrMsg.
	/// </summary>
	[WebServiceBinding(Name = "SecurityServiceSoap", Namespace = NAMESPACE)]
	public class SecurityService : SoapHttpClientProtocol
	{
		/// <summary>
		/// One namespace serves both the binding and every SOAPAction. For example,
		/// AuthenticateUser is sent as "urn:quatalia:security:AuthenticateUser", so changing this
		/// value changes every request the server receives.
		/// </summary>
		private const string NAMESPACE = "urn:quatalia:security";

		[SoapDocumentMethod(NAMESPACE + ":AuthenticateUser", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string AuthenticateUser(string accessKey, string callingAppGuid, string upn, string password)
		{
			// Invoke finds the method by this name and maps the array to the parameters by
			// position. The string must therefore match the method's name, and the array must
			// follow the signature's order. Element 0 of the result is the single string return
			// value.
			return (string)Invoke("AuthenticateUser", new object[] { accessKey, callingAppGuid, upn, password })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":GetUserRoles", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetUserRoles(string accessKey, string callingAppGuid, string applicationName, string upn, string password)
		{
			return (string)Invoke("GetUserRoles", new object[] { accessKey, callingAppGuid, applicationName, upn, password })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":GetApplicationRoles", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetApplicationRoles(string accessKey, string callingAppGuid, string applicationName)
		{
			return (string)Invoke("GetApplicationRoles", new object[] { accessKey, callingAppGuid, applicationName })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":GetUsersInRole", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetUsersInRole(string accessKey, string callingAppGuid, string applicationName, string roleName, string hspCode)
		{
			// ADAMProvider fills hspCode with a facility's Code.
			return (string)Invoke("GetUsersInRole", new object[] { accessKey, callingAppGuid, applicationName, roleName, hspCode })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":Logout", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Logout(string accessKey, string callingAppGuid, string upn)
		{
			return (string)Invoke("Logout", new object[] { accessKey, callingAppGuid, upn })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":GetUserWithGuid", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetUserWithGuid(string accessKey, string callingAppGuid, string userGuid)
		{
			// ADAMProvider passes Guid.ToString(), which produces the hyphenated 36-character
			// form.
			return (string)Invoke("GetUserWithGuid", new object[] { accessKey, callingAppGuid, userGuid })[0];
		}

		[SoapDocumentMethod(NAMESPACE + ":GetLegacyUser", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetLegacyUser(string accessKey, string callingAppGuid, string upn, string password, string legacyApplicationName)
		{
			return (string)Invoke("GetLegacyUser", new object[] { accessKey, callingAppGuid, upn, password, legacyApplicationName })[0];
		}
	}
}
