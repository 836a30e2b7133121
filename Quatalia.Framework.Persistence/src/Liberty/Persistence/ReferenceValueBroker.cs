using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Quatalia.Framework.Persistence;


namespace Liberty.Persistence
{
	/// <summary> 
	/// Broker responsible for accessing reference values
	/// </summary>
	public class ReferenceValueBroker<ReferenceValueType> : CachingBroker where ReferenceValueType : ReferenceValue
	{
		#region Fields
		/// <summary>Name of field containing unique object identifier column.</summary><remarks><b>Default value: OID</b></remarks>
		private const string FLD_OID = "OID";

		/// <summary>Name of field containing version identifier column.</summary><remarks><b>Default value: Version</b></remarks>
		private const string FLD_VERSION = "Version";

		/// <summary>Name of field containing description column.</summary><remarks><b>Default value: Description</b></remarks>
		private const string FLD_DESCRIPTION = "Description";

		/// <summary>Name of field containing display order column.</summary><remarks><b>Default value: DisplayOrder</b></remarks>
		private const string FLD_DISPLAY_ORDER = "DisplayOrder";

		/// <summary>
		/// Each generic type gets its own cache entry, e.g. a broker for a type named Region uses
		/// "ListOfValues.Region". Two brokers for the same type therefore share one cached list.
		/// </summary>
		private string CACHE_KEY_LIST_OF_VALUES = "ListOfValues." + typeof(ReferenceValueType).Name;

		private string i_LoadingProcedureName;
		#endregion

		#region Instance Methods
		/// <summary>
		/// Returns a list containing the currently active reference values for
		/// the generic type.  The active status of a reference value is determined
		/// by the IsActive property.
		/// </summary>
		/// <returns>List of ReferenceValueType</returns>
		public List<ReferenceValueType> ActiveValues()
		{
			// FindAll builds a new list on every call, so filtering never alters the cached list.
			return Values().FindAll(referenceValue => referenceValue.IsActive);
		}

		/// <summary>
		/// Returns a list containing the currently inactive reference values for
		/// the generic type.  The inactive status of a reference value is determined
		/// by the IsActive property.
		/// </summary>
		/// <returns>List of ReferenceValueType</returns>
		public List<ReferenceValueType> InactiveValues()
		{
			return Values().FindAll(referenceValue => !referenceValue.IsActive);
		}

		/// <summary>
		/// Returns a list containing all reference values (active and inactive) for
		/// the generic type.
		/// </summary>
		/// <returns>List of ReferenceValueType</returns>
		public List<ReferenceValueType> Values()
		{
			// Values are loaded on the first call, and again whenever the cached entry is absent.
			if (Cache[CACHE_KEY_LIST_OF_VALUES] == null)
			{
				LoadValues();
			}

			return (List<ReferenceValueType>)Cache.Find(CACHE_KEY_LIST_OF_VALUES);
		}

		/// <summary>
		/// Returns a reference value for the generic type with the same OID as
		/// that passed to this method.
		/// </summary>
		/// <param name="oid">OID of reference value to search for.</param>
		/// <returns>ReferenceValueType</returns>
		public ReferenceValueType ValueWith(long oid)
		{
			// Returns null when no value has the given OID, because the type argument is a class.
			return Values().Find(referenceValue => referenceValue.OID == oid);
		}
		#endregion

		/// <summary>
		/// Loads the reference values for the generic type and caches them.
		/// </summary>
		private void LoadValues()
		{
			SqlCommand cmd = null;
			SafeReader rdr = null;

			try
			{
				long OID;
				long displayOrder;
				string description;

				Type t = typeof(ReferenceValueType);

				// The type argument must declare a public constructor taking (long OID, string
				// description, long displayOrder). Without one, this is null and the first row
				// read fails at Invoke.
				ConstructorInfo constructor = t.GetConstructor(new Type[] { typeof(long), typeof(string), typeof(long) });

				List<ReferenceValueType> list = new List<ReferenceValueType>();

				cmd = CommandFor(LoadingProcedureName);
				rdr = ExecuteReader(cmd);

				while (rdr.Read())
				{
						OID = rdr.GetInt64(FLD_OID);
						description = rdr.GetString(FLD_DESCRIPTION);
						displayOrder = rdr.GetInt64(FLD_DISPLAY_ORDER);

						ReferenceValueType referenceValue = (ReferenceValueType)constructor.Invoke(new object[] { OID, description, displayOrder });
						list.Add(referenceValue);
				}

				// The list is cached even when the procedure returns no rows.
				CacheItem(CACHE_KEY_LIST_OF_VALUES, list);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// The reader is closed before its command. Either may still be null if CommandFor
				// or ExecuteReader threw.
				Close(rdr);
				Close(cmd);
			}
		}

		#region Properties
		public string LoadingProcedureName
		{
			set { i_LoadingProcedureName = value; }
			get { return i_LoadingProcedureName; }
		}
		#endregion

		#region Constructors

		public ReferenceValueBroker(string connectionString, string loadingProcedureName)
			: base(connectionString)
		{
			// Adds this type's key to the shared key list; the finalizer removes it again.
			base.RegisterKey(CACHE_KEY_LIST_OF_VALUES);

			LoadingProcedureName = loadingProcedureName;
		}

		public ReferenceValueBroker(SqlTransaction txn, string loadingProcedureName)
			: base(txn)
		{
			base.RegisterKey(CACHE_KEY_LIST_OF_VALUES);

			LoadingProcedureName = loadingProcedureName;
		}

		#endregion

		#region Destructors

		/// <summary>
		/// This runs on the finalizer thread at no fixed time after the broker becomes unreachable.
		/// </summary>
		~ReferenceValueBroker()
		{
			UnregisterKey(CACHE_KEY_LIST_OF_VALUES);
		}

		#endregion
	}//end class
}//end namespace
