using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;

using Quatalia.Framework;

namespace Quatalia.Framework.Configuration
{
	/// <summary>
	/// ApplicationConfiguration encapsulates behavior to read and modify
	/// application configuration settings.
	/// </summary>
    [Serializable]
	public class ApplicationConfiguration
	{
		#region Required

		//**********************************Required*****************************************
		#region Variables
		private const	   string SECTION_SYSTEM_APP_SETTINGS = "appSettings";
		private const	   string SECTION_CUSTOM_APP_SETTINGS = "Quatalia.AppSettings";

		/// <summary>
		/// Keys are the registered section names and values are always null; the table is used only
		/// as a set. Hashtable enumeration order is unspecified, so the search order between
		/// sections is not fixed.
		/// </summary>
		private static	   Hashtable c_Sections;
		#endregion

        #region Methods

		/// <summary>
		/// Sections property provides access to the registered section names.
		/// </summary>
		/// <value>Sections is a string <see cref="Hashtable"/>.</value>
		private static Hashtable Sections
		{
			get
			{
				return c_Sections;
			}
			set
			{
				c_Sections				= value;
			}
		}

		/// <summary>
		/// RegisterSection registers a configuration section that should be
		/// queried when getting configuration values.
		/// </summary>
		/// <param name="sectionName">the name of the section to register</param>
		/// <remarks>The default sections are automatically registered as:
		///			<list type="bullet">
		///				<item>appSettings</item>
		///				<item>Quatalia.AppSettings</item>
		///			</list>
		///			Any other sections must be explicitly registered
		///			by calling this method.
		///</remarks>
		public static void RegisterSection(
			/* [in] */ string	sectionName )
		{
			// This unlocked check is a fast path. The check repeats under the lock so two threads
			// registering the same name add it once.
			bool
					exists					= Sections.Contains( sectionName );

			if ( ! exists )
			{
				lock ( Sections.SyncRoot )
				{
					exists				= Sections.Contains( sectionName );
					if ( ! exists )
					{
						Sections[ sectionName ] = null;
					}
				}
			}

			// This runs even when the name was already registered, so calling RegisterSection
			// again also reloads the section from disk.
			Refresh( sectionName );
		}

		/// <summary>
		/// UnRegisterSection removes a configuration section.
		/// </summary>
		/// <param name="sectionName">the name of the section to remove</param>
		public static void UnRegisterSection(
			/* [in] */ string	sectionName )
		{
			bool
					exists					= ( Sections.ContainsKey( sectionName ) );

			if ( exists )
			{
				lock ( Sections.SyncRoot )
				{
					exists						= ( Sections.ContainsKey( sectionName ) );

					if ( exists )
					{
						Sections.Remove( sectionName );
					}
				}
			}
		}

		/// <summary>
		/// Refresh allows a newly loaded configuration file to be refreshed back
		/// into the ConfigurationManager.
		/// </summary>
		/// <param name="sectionName">the name of the section to act upon</param>
		public static void Refresh(
			/* [in] */ string	sectionName )
		{
			ConfigurationManager.RefreshSection( sectionName );
		}

		/// <summary>
		/// RefreshAll allows a newly loaded configuration file to be refreshed back
		/// into the ConfigurationManager.
		/// </summary>
		public static void RefreshAll()
		{
			// Refresh does not change Sections, so enumerating the keys while refreshing does not
			// invalidate the enumerator.
			foreach( string sectionName in Sections.Keys )
			{
				Refresh( sectionName );
			}
		}

		/// <summary>
		/// Settings returns a NameValueCollection of all configuration settings
		/// found in all registered sections.
		/// </summary>
		/// <returns>NameValueCollection</returns>
		public static NameValueCollection Settings
		{
			get
			{
				NameValueCollection
										nvps			= new NameValueCollection();
				foreach( string sectionName in Sections.Keys )
				{
					NameValueCollection
										settings		= primSectionSettingsFor( sectionName );
					if ( settings != null )
					{
						// Add appends values. A key present in two sections reads back as both
						// values joined by a comma, not as one winner.
						nvps.Add( settings );
					}
				}

				return nvps;
			}
		}

		/// <summary>
		/// ConfigurationNamed returns the configuration setting by name.
		/// </summary>
		/// <param name="name">the configuration setting identifier</param>
		/// <returns><see cref="String"/> value.</returns>
		public static string ConfigurationNamed(
			/* [in] */ string	name )
		{
			string				settingValue	= null;

			foreach( string sectionName in Sections.Keys )
			{
				NameValueCollection
									settings			= primSectionSettingsFor( sectionName );
				// The first section that holds the name wins, and sections that are missing or not
				// a NameValueCollection are skipped. Because Hashtable order is not fixed, a key
				// duplicated across sections can resolve differently here than in Settings.
				settingValue				= primFindConfigurationNamed( settings, name );
				if ( settingValue != null )
				{
					break;
				}
			}

			return settingValue;
		}

		/// <summary>
		/// RationalizedPathNamed creates a qualified path based on the relative path
		/// specified in the named configuration setting
		/// </summary>
		/// <param name="configurationKeyName">the configuration setting identifier</param>
		/// <returns><see cref="String"/> value.</returns>
		public static string RationalizedPathNamed(
			/* [in] */ string	configurationKeyName )
		{
			// This builds the full merged collection on every call, so a key found in several
			// sections gives their comma-joined values.
			string				fileName		= Settings[ configurationKeyName ];
			if ( (null == fileName) || String.Empty.Equals( fileName ) )
			{
				throw new ConfigurationErrorsException( string.Format( ErrorMessages.InvalidKey, configurationKeyName ) );
			}

			if ( ! Path.IsPathRooted( fileName ) )
			{
				// CodeBase is a file URI. LocalPath turns it into a file-system path, so relative
				// names resolve against this assembly's folder, not the current directory.
				string		executionPath	= (new Uri( Assembly.GetExecutingAssembly().CodeBase ))
												.LocalPath;
				fileName					= Path.Combine( Path.GetDirectoryName( executionPath), fileName );
			}

			return fileName;
		}

		//************************************Required*******************************************
		#endregion
        #region Utility Methods

        private static void RegisterDefaultSections()
        {
            RegisterSection( SECTION_SYSTEM_APP_SETTINGS );
            RegisterSection( SECTION_CUSTOM_APP_SETTINGS );
        }

		private static NameValueCollection primSectionSettingsFor(
			/* [in] */ string	sectionName )
		{
			// A section that does not exist yields null, and so does one whose handler returns a
			// type other than NameValueCollection. Callers treat both cases as "no settings".
			return ConfigurationManager.GetSection( sectionName ) as NameValueCollection;
		}
		private static string primFindConfigurationNamed(
			/* [in] */ NameValueCollection
								settings
			,
			/* [in] */ string
								name )
		{
			string
								settingValue		= null;

			if ( settings != null )
			{
				settingValue				= settings[ name ];
			}

			return settingValue;
		}

        #endregion
		//**********************************************************************************
        #endregion
		#region Static Initializer

		static ApplicationConfiguration()
		{
			c_Sections								= null;

			// Sections must exist before RegisterDefaultSections runs, because RegisterSection
			// reads it.
			Sections								= new Hashtable();

			RegisterDefaultSections();
		}

		//************************************Static Initializer**********************************
		#endregion
	}
}
