using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using System.DirectoryServices;
using ActiveDirectoryServices.Exceptions;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Domain.Parties;

namespace ActiveDirectoryServices
{
	[Serializable]
	public class LookUpService : AbstractActiveDirectoryService, ILookUpService
	{
		#region Properties & Member Variables

		/// <summary>
		/// Resolved on first read and cached in i_DefaultNamingContext. A null result is not
		/// cached, so every later read calls RetrieveDefaultNamingContext again until one succeeds.
		/// </summary>
		public string DefaultNamingContext
		{
			get
			{
				if( i_DefaultNamingContext == null )
				{
					i_DefaultNamingContext = RetrieveDefaultNamingContext();
				}
				return i_DefaultNamingContext;
			}
		}
		private string i_DefaultNamingContext = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Both constructors only hand their arguments to the base class; this class reads the
		/// resulting DomainName, ActiveDirectoryUserName, Password and AuthenticationType but never
		/// sets them.
		/// </summary>
		public LookUpService( string connnectionString ) : base( connnectionString )
		{
		}

		public LookUpService( string domainName, string activeDirectoryUserName, string password ) : 
			base( domainName, activeDirectoryUserName, password )
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Finds the group by matching group.GroupName against the SamAccountName attribute and
		/// hands its entry to GroupExpander. Each of expander.Members is then treated as a
		/// distinguished name and looked up under the same searchLocation. A member with no match
		/// there adds null to the list, and a member matched twice throws
		/// MultipleObjectsFoundException.
		/// </summary>
		public List<ActiveDirectoryUser> UsersInGroup( string searchLocation, Group group )
		{
			List<ActiveDirectoryUser> ActiveDirectoryUsers = new List<ActiveDirectoryUser>();

			GroupExpander expander = new GroupExpander( SearchForGroupDirectoryEntry( searchLocation, ActiveDirectoryConfigurationHandler.SamAccountName, group.GroupName ) );

			foreach( string member in expander.Members )
			{
				ActiveDirectoryUsers.Add( this.SearchForUserByDistiguishedName( searchLocation, member ) );
			}

			return ActiveDirectoryUsers;
		}

		/// <summary>
		/// Builds "(attribute=value)" with only the value escaped, so attribute must be a plain
		/// attribute name. Unlike the user lookups, several matches do not throw. Null data makes
		/// PrepareSearchData throw ArgumentNullException, which reaches the caller unwrapped.
		/// </summary>
		public Group SearchForGroup( string searchLocation, string attribute, string data )
		{
			Group aGroup = null;

			using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
			{
				using( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
				{
					searcher.Filter = string.Format( "(" + attribute + "={0})", PrepareSearchData(data) );
					searcher.PropertiesToLoad.AddRange( CreateGroupSearchProperties() );
					using( SearchResultCollection results = searcher.FindAll() )
					{
						// No match leaves the group null, as ILookUpService says.
						if( results.Count > 0 )
						{
							aGroup = new Group();
							// Only results[0] is mapped; which of several matches comes first
							// depends on the order the server returns them in.
							BuildGroup( aGroup, results[ 0 ] );
						}
					}
				}
			}

			return aGroup;
		}

		public Group SearchForGroupByDistiguishedName( string searchLocation, string distinguishedName )
		{
			return this.SearchForGroup( searchLocation, this.ActiveDirectoryConfigurationHandler.DistinguishedName, distinguishedName );
		}

		/// <summary>
		/// Searches for every user whose UPN attribute equals user.UPN and loads only MemberOf,
		/// since nothing else of the user is read. Each memberOf value is a group distinguished
		/// name, resolved by SearchForGroupByDistiguishedName under the same searchLocation. A
		/// group lying outside that location adds null.
		/// </summary>
		public List<Group> GroupsForUser( string searchLocation, ActiveDirectoryUser user )
		{
			List<Group> groups = new List<Group>();

			try
			{
				using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
				{
					using ( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
					{
						// A null UPN skips escaping, and string.Format renders the null argument
						// as empty, giving "(upn-attribute=)".
						searcher.Filter = string.Format( "(" + this.ActiveDirectoryConfigurationHandler.UPN + "={0})", user.UPN == null ? null : PrepareSearchData( user.UPN ) );
						searcher.PropertiesToLoad.Add( this.ActiveDirectoryConfigurationHandler.MemberOf );
						using( SearchResultCollection results = searcher.FindAll() )
						{
							Group aGroup = null;
							foreach( SearchResult result in results )
							{
								foreach( string memberOf in result.Properties[ this.ActiveDirectoryConfigurationHandler.MemberOf ] )
								{
									aGroup = this.SearchForGroupByDistiguishedName( searchLocation, memberOf );
									groups.Add( aGroup );
								}
							}
						}
					}
				}
			}
			catch( Exception exception )
			{
				throw exception;
			}

			return groups;
		}

		public ActiveDirectoryUser SearchForUserByDistiguishedName( string searchLocation, string distinguishedName )
		{
			return this.SearchForUser( searchLocation, this.ActiveDirectoryConfigurationHandler.DistinguishedName, distinguishedName ); 
		}

		/// <summary>
		/// Returns null when nothing matches. More than one match throws
		/// MultipleObjectsFoundException from SearchDirectoryForAUser, and search failures arrive
		/// wrapped in EnterpriseException.
		/// </summary>
		public ActiveDirectoryUser SearchForUser( string searchLocation, string attribute, string data )
		{
			ActiveDirectoryUser activeDirectoryUser = null;

			SearchResult result = SearchDirectoryForAUser( searchLocation, attribute, data );
			if ( result != null )
			{
				activeDirectoryUser = BuildUserFrom( result );
			}

			return activeDirectoryUser;
		}

		public List<ActiveDirectoryUser> SearchForUsers( string searchLocation, string firstName, string lastName )
		{
			List<ActiveDirectoryUser> ActiveDirectoryUsers = new List<ActiveDirectoryUser>();

			SearchForUsers( ActiveDirectoryUsers, searchLocation, firstName, lastName );

			return ActiveDirectoryUsers;
		}

		/// <summary>
		/// Matches from every location are appended in array order into one list. A user found
		/// under two overlapping locations appears twice.
		/// </summary>
		public List<ActiveDirectoryUser> SearchForUsers( string[] searchLocation, string firstName, string lastName )
		{
			List<ActiveDirectoryUser> ActiveDirectoryUsers = new List<ActiveDirectoryUser>();

			foreach( string aLocation in searchLocation )
			{
				SearchForUsers( ActiveDirectoryUsers, aLocation, firstName, lastName );
			}

			return ActiveDirectoryUsers;
		}

		/// <summary>
		/// Zero matches give null, one gives that result, and two or more throw. The throw sits
		/// outside SearchDirectoryForUsers' try block, so it reaches the caller as
		/// MultipleObjectsFoundException rather than wrapped in EnterpriseException.
		/// </summary>
		public SearchResult SearchDirectoryForAUser( string searchLocation, string attribute, string data )
		{
			SearchResult result = null;

			List<SearchResult> results = SearchDirectoryForUsers( searchLocation, attribute, data );

			if ( results.Count == 1 )
			{
				result = results[ 0 ];
			}
			else if ( results.Count > 1 )
			{
				MultipleObjectsFoundException exception = new MultipleObjectsFoundException( ERROR_MESSAGE_FOUND_MULTIPLE_USERS );
				exception.AddContextItem( "searchLocation", searchLocation );
				exception.AddContextItem( "attribute", attribute );
				exception.AddContextItem( "data", data );
				throw exception;
			}

			return result;
		}

		public List<SearchResult> SearchDirectoryForUsers( string searchLocation, string attribute, string data )
		{
			List<SearchResult> users = new List<SearchResult>();

			try
			{
				using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
				{
					using ( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
					{
						// Example: attribute "x" with data "a*b" is escaped to "a\2Ab", giving
						// "(&(objectClass=user)(x=a\2Ab))".
						searcher.Filter = String.Format( FORMAT_USER_SEARCH_FILTER, attribute, PrepareSearchData( data ) );
						searcher.PropertiesToLoad.AddRange( CreateUserSearchProperties() );
						using( SearchResultCollection results = searcher.FindAll() )
						{
							foreach( SearchResult result in results )
							{
								users.Add( result );
							}
						}
					}
				}
			}
			catch( Exception exception )
			{
				// Any failure is rethrown as an EnterpriseException of ERROR severity that carries
				// the original exception and the three inputs as context. This covers the
				// ArgumentNullException PrepareSearchData raises on null data, and bind or
				// credential errors surfacing from FindAll.
				EnterpriseException enterpriseException = new EnterpriseException( ERROR_MESSAGE_SEARCH_FOR_USERS_FAILED, exception, Severity.ERROR );
				enterpriseException.AddContextItem( "searchLocation", searchLocation );
				enterpriseException.AddContextItem( "attribute", attribute );
				enterpriseException.AddContextItem( "data", data );
				throw enterpriseException;
			}

			return users;
		}

		/// <summary>
		/// A LookUpService holds one server, so searching the PDC searches that server.
		/// </summary>
		public SearchResult SearchDirectoryForAUser( string searchLocation, string attribute, string data, bool searchPDC )
		{
			return SearchDirectoryForAUser( searchLocation, attribute, data );
		}

		/// <summary>
		/// searchPDC is ignored here, as in the single-result overload above.
		/// </summary>
		public List<SearchResult> SearchDirectoryForUsers( string searchLocation, string attribute, string data, bool searchPDC )
		{
			return SearchDirectoryForUsers( searchLocation, attribute, data );
		}

		/// <summary>
		/// True only when SearchForOrganizationalUnit finds a match. Its failures propagate as
		/// EnterpriseException rather than producing false.
		/// </summary>
		public bool DoesOrganizationalUnitExists( string name, string searchLocation )
		{
			bool exists = false;

			if( SearchForOrganizationalUnit( name, searchLocation ) != null )
			{
				exists = true;
			}

			return exists;
		}

		public SearchResult SearchForOrganizationalUnit( string name, string searchLocation )
		{
			SearchResult result = null;

			try
			{
				using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
				{
					using ( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
					{
						// OneLevel matches only OUs directly below searchLocation; an OU of that
						// name nested deeper is not found.
						searcher.SearchScope = SearchScope.OneLevel;
						searcher.Filter = String.Format( FORMAT_OU_SEARCH_FILTER, PrepareSearchData( name ) );
						// FindOne yields the first match, or null when there is none.
						result = searcher.FindOne();
					}
				}
			}
			catch( Exception exception )
			{
				EnterpriseException enterpriseException = new EnterpriseException( ERROR_MESSAGE_SEARCH_FOR_OU_FAILED, exception, Severity.ERROR );
				enterpriseException.AddContextItem( "name", name );
				enterpriseException.AddContextItem( "searchLocation", searchLocation );
				throw enterpriseException;
			}

			return result;
		}
		#endregion

		#region Private/Protected Methods

		/// <summary>
		/// Returns a new DirectoryEntry that the caller owns, or null when nothing matches. The
		/// searchEntry and searcher behind it are disposed before the caller ever uses it.
		/// </summary>
		private DirectoryEntry SearchForGroupDirectoryEntry( string searchLocation, string attribute, string data )
		{
			Group aGroup = new Group();

			using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
			{
				using( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
				{
					searcher.Filter = string.Format( string.Format( "(" + attribute + "={0})", PrepareSearchData(data) ) );
					searcher.PropertiesToLoad.AddRange( CreateGroupSearchProperties() );
					// Only the first match is used, as in SearchForGroup.
					SearchResult result = searcher.FindOne();
					if( result != null )
					{
						// Bound by path: under Mono GetDirectoryEntry's entry shares this search's
						// connection, which closes when the search is disposed.
						return new DirectoryEntry( result.Path, ActiveDirectoryUserName, Password, AuthenticationType );
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Appends into the caller's list so the array overload can gather several locations into
		/// one result.
		/// </summary>
		private void SearchForUsers( List<ActiveDirectoryUser> ActiveDirectoryUsers, string searchLocation, string firstName, string lastName)
		{
			try
			{
				using( DirectoryEntry searchEntry = new DirectoryEntry( String.Format( FORMAT_LDAP_SEARCH, DomainName, searchLocation ), ActiveDirectoryUserName, Password, AuthenticationType ) )
				{
					using ( DirectorySearcher searcher = new DirectorySearcher( searchEntry ) )
					{
						// Keeps results out of the searcher's client-side cache; they are read
						// once, by the loop below.
						searcher.CacheResults = false;
						// With firstName "Ann" and lastName "Lee" both names are filtered. With ""
						// and "Lee" only the last name is filtered. With "Ann" and "" no filter is
						// assigned and the searcher keeps its default, (objectClass=*). A null
						// name passes these != "" tests and is rendered empty.
						if( firstName != "" && lastName != "" )
						{
							searcher.Filter = string.Format( "(&(objectClass=user)(" + this.ActiveDirectoryConfigurationHandler.FirstName + "={0})(" + this.ActiveDirectoryConfigurationHandler.LastName + "={1}))", firstName == null ? null : PrepareSearchData( firstName ), lastName == null ? null : PrepareSearchData( lastName ) ); 
						}
						else if( lastName != "" )
						{
							searcher.Filter = string.Format( "(&(objectClass=user)(" + this.ActiveDirectoryConfigurationHandler.LastName + "={0}))", lastName == null ? null : PrepareSearchData( lastName ) );
						}

						searcher.PropertiesToLoad.AddRange( CreateUserSearchProperties() );
						using( SearchResultCollection results = searcher.FindAll() )
						{
							ActiveDirectoryUser activeDirectoryUser = null;
							foreach( SearchResult result in results )
							{
								activeDirectoryUser = BuildUserFrom( result );
								ActiveDirectoryUsers.Add( activeDirectoryUser );
							}
						}
					}
				}
			}
			catch( Exception exception )
			{
				throw exception;
			}
		}

		/// <summary>
		/// GroupName comes from SamAccountName, the same attribute UsersInGroup matches GroupName
		/// against, so a group built here can be passed back to UsersInGroup.
		/// </summary>
		private void BuildGroup( Group aGroup, SearchResult result )
		{
			aGroup.ADsPath = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.ADsPath );
			aGroup.GroupName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.SamAccountName );
			aGroup.DistinguishedName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.DistinguishedName );
		}

		/// <summary>
		/// Reads only attributes listed in CreateUserSearchProperties. Every user gets exactly one
		/// work contact point, even when both its phone and email stay null.
		/// </summary>
		private ActiveDirectoryUser BuildUserFrom( SearchResult result )
		{
			ActiveDirectoryUser activeDirectoryUser = new ActiveDirectoryUser();

			activeDirectoryUser.ADsPath = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.ADsPath );
			activeDirectoryUser.GUID = AttributeGuidValueFor( result, this.ActiveDirectoryConfigurationHandler.Guid );
			activeDirectoryUser.FirstName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.FirstName );
			activeDirectoryUser.LastName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.LastName );
			activeDirectoryUser.UPN = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.UPN );
			activeDirectoryUser.SamAccountName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.SamAccountName );
			activeDirectoryUser.CommonName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.CommonName );
			activeDirectoryUser.EmployeeID = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.EmployeeID );

			ContactPoint contactPoint = new ContactPoint( TypeOfContactPoint.With( TypeOfContactPoint.WORK ) );
			contactPoint.EMailAddress = null;
			contactPoint.Phone = null;
			string phoneNumber = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.TelephoneNumber );
			if ( !string.IsNullOrEmpty( phoneNumber ) )
			{
				// A value the PhoneNumber or EMailAddress constructor rejects is dropped, leaving
				// that field null instead of failing the whole user.
				try
				{
					contactPoint.Phone = new PhoneNumber( phoneNumber );
				}
				catch
				{
				}
			}

			string emailAddress = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.EmailAddress );
			if ( !string.IsNullOrEmpty( emailAddress ) )
			{
				try
				{
					contactPoint.EMailAddress = new EMailAddress( emailAddress );
				}
				catch
				{
				}
			}
			activeDirectoryUser.AddContactPoint( contactPoint );

			activeDirectoryUser.JobTitle = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.Title );
			activeDirectoryUser.Department = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.Department );
			activeDirectoryUser.Company = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.Company );
			activeDirectoryUser.DisplayName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.DisplayName );
			activeDirectoryUser.DistinguishedName = AttributeValueFor( result, this.ActiveDirectoryConfigurationHandler.DistinguishedName );

			return activeDirectoryUser;
		}

		/// <summary>
		/// PropertiesToLoad limits what the server returns, so every attribute BuildUserFrom reads
		/// must be listed here or it comes back absent.
		/// </summary>
		private string[] CreateUserSearchProperties()
		{
			ArrayList properties = new ArrayList();

			properties.Add( this.ActiveDirectoryConfigurationHandler.Guid );
			properties.Add( this.ActiveDirectoryConfigurationHandler.SamAccountName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.UPN );
			properties.Add( this.ActiveDirectoryConfigurationHandler.CommonName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.DistinguishedName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.EmployeeID );
			properties.Add( this.ActiveDirectoryConfigurationHandler.DisplayName  );
			properties.Add( this.ActiveDirectoryConfigurationHandler.LastName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.FirstName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.PreferredName );
			properties.Add( this.ActiveDirectoryConfigurationHandler.Department );
			properties.Add( this.ActiveDirectoryConfigurationHandler.Title );
			properties.Add( this.ActiveDirectoryConfigurationHandler.Company );
			properties.Add( this.ActiveDirectoryConfigurationHandler.TelephoneNumber );
			properties.Add( this.ActiveDirectoryConfigurationHandler.EmailAddress );

			return ( string[] )properties.ToArray( typeof( string ) );
		}

		/// <summary>
		/// The same rule holds for BuildGroup: SamAccountName and DistinguishedName must stay in
		/// this array.
		/// </summary>
		private string[] CreateGroupSearchProperties()
		{
			string[] properties = new string[ 4 ];
			properties[ 0 ] = this.ActiveDirectoryConfigurationHandler.DisplayName;
			properties[ 1 ] = this.ActiveDirectoryConfigurationHandler.DistinguishedName;
			properties[ 2 ] = this.ActiveDirectoryConfigurationHandler.GroupStatus;
			properties[ 3 ] = this.ActiveDirectoryConfigurationHandler.SamAccountName;
			return properties;
		}

		private string RetrieveDefaultNamingContext()
		{
			string defaultNamingContext = null;

			// Mono cannot bind RootDSE by name; its entry for the bare server is the RootDSE. On Windows
			// that entry is the domain's own, without the attribute, and RootDSE is read next.
			using( DirectoryEntry serverEntry = new DirectoryEntry( String.Format( FORMAT_SERVER, DomainName ), ActiveDirectoryUserName, Password, AuthenticationType ) )
			{
				defaultNamingContext = ( string )serverEntry.Properties[ DEFAULT_NAMING_CONTEXT_ATTRIBUTE ].Value;
			}

			if( defaultNamingContext == null )
			{
				using( DirectoryEntry aDirectoryEntry = new DirectoryEntry( String.Format( FORMAT_DEFAULT_NAMING_CONTEXT_SEARCH, DomainName ), ActiveDirectoryUserName, Password, AuthenticationType ) )
				{
					defaultNamingContext = ( string )aDirectoryEntry.Properties[ DEFAULT_NAMING_CONTEXT_ATTRIBUTE ].Value;
				}
			}

			// Null when neither entry carries the attribute; DefaultNamingContext then retries on
			// its next read.
			return defaultNamingContext;
		}

	    /// <summary>
	    /// Applies every pattern in ReservedCharacters in the SortedList's key order. For example,
	    /// "a*(b" becomes "a\2A\28b". The order does not change the result, because the backslash
	    /// pattern skips backslashes that already begin an escape. Null data throws
	    /// ArgumentNullException from Regex.Replace.
	    /// </summary>
	    private string PrepareSearchData( string data )
		{
			foreach( string reservedCharacter in ReservedCharacters.Keys )
			{
				data = Regex.Replace( data, reservedCharacter, ReservedCharacters[ reservedCharacter ], RegexOptions.IgnoreCase );
			}

			return data;
		}

		#endregion

		#region Properties & Member Variables
		/// <summary>
		/// Shared by all instances and filled once by the static constructor. Keys are regex
		/// patterns and values are replacement text, in which Regex.Replace treats a backslash
		/// literally and only $ is special.
		/// </summary>
		private static SortedList<string, string> ReservedCharacters
		{
			get
			{
				return i_ReservedCharacters;  
			}
			set
			{
				i_ReservedCharacters = value;  
			}
		}

		private static SortedList<string, string> i_ReservedCharacters;
	    #endregion

		#region Constants
		private const string FORMAT_DEFAULT_NAMING_CONTEXT_SEARCH		= "LDAP://{0}/RootDSE";
		private const string FORMAT_SERVER								= "LDAP://{0}";
		private const string FORMAT_USER_SEARCH_FILTER					= "(&(objectClass=user)({0}={1}))";
		private const string FORMAT_OU_SEARCH_FILTER					= "(&(objectClass=organizationalUnit)(ou={0}))";

		private const string FILTER_USER_OBJECTS						= "objectClass=user";

		private const string FORMAT_LDAP_SEARCH							= "LDAP://{0}/{1}";
		private const string DEFAULT_NAMING_CONTEXT_ATTRIBUTE			= "defaultNamingContext";

		private const string RESERVED_CHARACTER_ASTERISK_REGEX						= "\\*";
		private const string RESERVED_CHARACTER_ASTERISK_ESCAPE_SEQUENCE			= "\\2A";

		private const string RESERVED_CHARACTER_LEFT_PARENTHESES_REGEX				= "\\(";
		private const string RESERVED_CHARACTER_LEFT_PARENTHESES_ESCAPE_SEQUENCE	= "\\28";

		private const string RESERVED_CHARACTER_RIGHT_PARENTHESES_REGEX				= "\\)";
		private const string RESERVED_CHARACTER_RIGHT_PARENTHESES_ESCAPE_SEQUENCE	= "\\29";

		private const string RESERVED_CHARACTER_FORWARDSLASH_REGEX					= "/";
		private const string RESERVED_CHARACTER_FORWARDSLASH_ESCAPE_SEQUENCE		= "\\2F";

		private const string RESERVED_CHARACTER_NULL_REGEX							= "\\x00";
		private const string RESERVED_CHARACTER_NULL_ESCAPE_SEQUENCE				= "\\00";

		/// <summary>
		/// The lookahead leaves alone a backslash already followed by 2A, 28, 29, 2F, 00 or 5C. The
		/// backslashes that the other replacements insert are therefore not escaped again,
		/// whichever order they run in. "a\b" becomes "a\5Cb", while "a\28" is unchanged. With
		/// IgnoreCase, "\2a" is also left as it is.
		/// </summary>
		private const string RESERVED_CHARACTER_BACKSLASH_REGEX						= "\\\\(?!((2A)|(28)|(29)|(2F)|(00)|(5C)))";			
		private const string RESERVED_CHARACTER_BACKSLASH_ESCAPE_SEQUENCE			= "\\5C";

		private const string ERROR_MESSAGE_SEARCH_FOR_USERS_FAILED					= "An error occured while searching for users.";
		private const string ERROR_MESSAGE_FOUND_MULTIPLE_USERS						= "Searching for a single user returned multiple results!";
		private const string ERROR_MESSAGE_SEARCH_FOR_OU_FAILED						= "An error occured while searching for an Organizational Unit.";

		#endregion

		/// <summary>
		/// Runs once, before the class is first used. SortedList.Add throws on a duplicate key, so
		/// each pattern must be distinct.
		/// </summary>
		static LookUpService()
		{
			LookUpService.ReservedCharacters = new SortedList<string, string>();
			LookUpService.ReservedCharacters.Add( RESERVED_CHARACTER_ASTERISK_REGEX, RESERVED_CHARACTER_ASTERISK_ESCAPE_SEQUENCE );
			LookUpService.ReservedCharacters.Add(  RESERVED_CHARACTER_LEFT_PARENTHESES_REGEX, RESERVED_CHARACTER_LEFT_PARENTHESES_ESCAPE_SEQUENCE );
			LookUpService.ReservedCharacters.Add( RESERVED_CHARACTER_RIGHT_PARENTHESES_REGEX, RESERVED_CHARACTER_RIGHT_PARENTHESES_ESCAPE_SEQUENCE );
			LookUpService.ReservedCharacters.Add( RESERVED_CHARACTER_BACKSLASH_REGEX, RESERVED_CHARACTER_BACKSLASH_ESCAPE_SEQUENCE );
			LookUpService.ReservedCharacters.Add( RESERVED_CHARACTER_FORWARDSLASH_REGEX, RESERVED_CHARACTER_FORWARDSLASH_ESCAPE_SEQUENCE );
			LookUpService.ReservedCharacters.Add( RESERVED_CHARACTER_NULL_REGEX, RESERVED_CHARACTER_NULL_ESCAPE_SEQUENCE );
		}
	}
}
