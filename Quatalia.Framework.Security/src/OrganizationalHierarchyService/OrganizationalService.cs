/*
 * Fetches the organizational hierarchy as an XML string from a SOAP operation and parses it into a
 * tree of OrganizationalUnit and Facility objects. The tree is cached in HttpRuntime.Cache under
 * one fixed key with an absolute expiration. GetOrganizationalHierarchy serves the cached tree
 * when present. Otherwise it calls OrganizationalHierarchy, then UnitFrom builds the tree
 * recursively from the root element before it is cached. Service hands out one shared instance
 * created on first read.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

using Quatalia.Framework.Configuration;
using Quatalia.Framework.Domain.Parties;

namespace Quatalia.Framework.OrganizationalHierarchyService
{
	/// <summary>
	/// The organization's hierarchy of regions, markets and facilities, from the organizational
	/// hierarchy web service (URL: setting OrganizationalHierarchyService.URL), kept in
	/// HttpRuntime.Cache for SecurityService.CacheExpirationTimeout seconds.
	/// </summary>
	[WebServiceBinding(Name = "OrganizationalServiceSoap", Namespace = NAMESPACE)]
	public class OrganizationalService : SoapHttpClientProtocol
	{
		#region Constants

		private const string NAMESPACE = "urn:quatalia:security";
		private const string CACHE_KEY = "OrganizationalService.OrganizationalHierarchy";
		private const string CONFIG_URL = "OrganizationalHierarchyService.URL";
		private const string CONFIG_CACHE_TIMEOUT = "SecurityService.CacheExpirationTimeout";
		private const long DEFAULT_TIMEOUT = 600;

		#endregion

		#region Properties

		public static OrganizationalService Service
		{
			get
			{
				// The instance is created on first read and reused afterwards, so its Url is taken
				// from the settings only once.
				if (c_Service == null) c_Service = new OrganizationalService();
				return c_Service;
			}
		}

		#endregion

		#region Methods

		public OrganizationalUnit GetOrganizationalHierarchy()
		{
			OrganizationalUnit hierarchy = HttpRuntime.Cache[CACHE_KEY] as OrganizationalUnit;
			// A miss happens before the first load and after each expiration; either way the whole
			// tree is rebuilt with a new web call.
			if (hierarchy == null)
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(OrganizationalHierarchy());
				// The cast needs the root element to be an organizational unit; a root Facility
				// element would give a Facility and throw InvalidCastException here.
				hierarchy = (OrganizationalUnit)UnitFrom(document.DocumentElement);

				long timeout = DEFAULT_TIMEOUT;
				// The setting is read as seconds, so "300" makes the entry expire five minutes
				// after this insert.
				long.TryParse(ApplicationConfiguration.Settings[CONFIG_CACHE_TIMEOUT], out timeout);
				// The expiration is absolute with no sliding window, so reads do not extend it,
				// and every caller gets the same cached tree object until it expires.
				HttpRuntime.Cache.Insert(CACHE_KEY, hierarchy, null, DateTime.Now.AddSeconds(timeout), Cache.NoSlidingExpiration);
			}
			return hierarchy;
		}

		/// <summary>
		/// The web service's operation: the hierarchy as nested OrganizationalUnit elements (Code,
		/// Name, Type) holding Facility elements (Code, Name).
		/// </summary>
		[SoapDocumentMethod(NAMESPACE + ":GetOrganizationalHierarchy", RequestElementName = "GetOrganizationalHierarchy", ResponseElementName = "GetOrganizationalHierarchyResponse",
			RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("GetOrganizationalHierarchyResult")]
		public string OrganizationalHierarchy()
		{
			// No parameters are sent; element 0 of Invoke's result is the wrapped
			// GetOrganizationalHierarchyResult string.
			return (string)Invoke("OrganizationalHierarchy", new object[0])[0];
		}

		/// <summary>
		/// Both ends of each level record the relationship, so Parent() and Children() both work.
		/// </summary>
		private AbstractOrganizationalUnit UnitFrom(XmlElement element)
		{
			// Facility elements are leaves, so any child elements they hold are not read.
			if (element.LocalName == "Facility")
				return new Facility(element.GetAttribute("Code"), element.GetAttribute("Name"));

			OrganizationalUnit unit = new OrganizationalUnit(element.GetAttribute("Code"), element.GetAttribute("Name"), element.GetAttribute("Type"));
			foreach (XmlNode node in element.ChildNodes)
			{
				// Text, whitespace and comment nodes are skipped; only elements become units.
				if (node is XmlElement)
				{
					// The recursion is depth-first, so the child's whole subtree is built before
					// the child is linked to this unit.
					AbstractOrganizationalUnit child = UnitFrom((XmlElement)node);
					unit.AddRelationship(new OrganizationalRelationship(unit, child));
					child.AddRelationship(new OrganizationalRelationship(unit, child));
				}
			}
			return unit;
		}

		#endregion

		#region Constructors

		public OrganizationalService()
		{
			// The endpoint is read once, when the instance is constructed.
			this.Url = ApplicationConfiguration.Settings[CONFIG_URL];
		}

		#endregion

		private static OrganizationalService c_Service;
	}
}
