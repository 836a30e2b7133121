/*
 * Loads the rows of one kind of reference value through a named stored procedure, builds one
 * object of the generic type per row by reflection, and caches the list under a key derived from
 * that type's name. Each constructor registers the key and the finalizer unregisters it. Values
 * loads the list lazily on first use or whenever the cache entry is null; ActiveValues,
 * InactiveValues and ValueWith all filter or search that cached list.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Collections.Generic;

using Quatalia.Framework.Domain;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Persistence 
{
    ///<summary>
    /// This class is used to persist ReferenceValue objects.
    ///</summary>
    public class ReferenceValueBroker<ReferenceValueType> : CachingBroker where ReferenceValueType : ReferenceValue
    {
        //---------------------------------------------------------------------
        //Variables

        private string CACHE_KEY_LIST_OF_VALUES = "ListOfValues." + typeof(ReferenceValueType).Name;

        /// <summary>
        /// Column names that the loading procedure's result set must contain; each row is read by
        /// these names.
        /// </summary>
        private const string FLD_OID = "OID";
        private const string FLD_VERSION = "Version";
        private const string FLD_DESCRIPTION = "Description";
        private const string FLD_DISPLAY_ORDER = "DisplayOrder";
        private const string FLD_ACTIVE = "Active";

        /// <summary>
        /// Name of the stored procedure that LoadValues runs; it must be set before the first call
        /// to Values.
        /// </summary>
        private string i_LoadingProcedureName;

        //---------------------------------------------------------------------
        //Constructors
        public ReferenceValueBroker (string connectionString, string loadingProcedureName) : base(connectionString) 
        {
            // Registers the per-type key, so a type named Country uses "ListOfValues.Country" and
            // every broker for the same type shares that name.
            RegisterKey(CACHE_KEY_LIST_OF_VALUES);
            this.LoadingProcedureName = loadingProcedureName;
        }

        public ReferenceValueBroker (SqlTransaction txn, string loadingProcedureName) : base (txn) 
        {
            RegisterKey(CACHE_KEY_LIST_OF_VALUES);
            this.LoadingProcedureName = loadingProcedureName;
        }
        
        /// <summary>
        /// Runs only when the garbage collector finalizes the instance, so the key stays registered
        /// until then.
        /// </summary>
        ~ReferenceValueBroker ()
        {
            UnregisterKey(CACHE_KEY_LIST_OF_VALUES);
        }
        

        //---------------------------------------------------------------------
        //Properties

        public string LoadingProcedureName
		{
			set {i_LoadingProcedureName = value;}
			get {return i_LoadingProcedureName;}
		}

        //---------------------------------------------------------------------
        //Methods

        public List<ReferenceValueType> ActiveValues()
        {
            // FindAll builds a new list of the matching items, so an empty result is an empty
            // list, not null.
            return Values().FindAll(delegate(ReferenceValueType referenceValue)
                                    {
                                        return referenceValue.IsActive == true;
                                    });
        }

        public List<ReferenceValueType> InactiveValues()
        {
            return Values().FindAll(delegate(ReferenceValueType referenceValue)
                                    {
                                        return referenceValue.IsActive == false;
                                    });
        }

        public List<ReferenceValueType> Values()
        {
            // A null entry means nothing is loaded yet, for example on first use, so the procedure
            // is run before the cached list is read.
            if (Cache[CACHE_KEY_LIST_OF_VALUES] == null)
            {
                LoadValues();
            }

            return (List<ReferenceValueType>)Cache.Find(CACHE_KEY_LIST_OF_VALUES);
        }

        public ReferenceValueType ValueWith(long oid)
        {
            // Returns null when no value has the given oid, because the type is constrained to a
            // ReferenceValue class.
            return Values().Find(delegate(ReferenceValueType referenceValue)
                                    {
                                        return referenceValue.Oid == oid;
                                    });
        }

        //---------------------------------------------------------------------
        //Private methods
        private void LoadValues()
        {
            SqlCommand cmd = null;
            SafeReader reader = null;

            //Required information to load from database
            long   oid;
            long   displayOrder;
            byte[] timestamp = null;
            string description;
            bool   active = false;
            

            try 
            {
                Type     referenceValueType = typeof(ReferenceValueType); 
                // The type must have a public constructor taking these five parameters in this
                // order; if it has none, the lookup yields null and building the first row fails.
                ConstructorInfo continent    = referenceValueType.GetConstructor(new Type[] {typeof(long), typeof(byte[]), typeof(string), typeof(long), typeof(bool)});
                List<ReferenceValueType> referenceValues = new List<ReferenceValueType>();

                // CommandFor and ExecuteReader come from the base broker and run the named
                // procedure.
                cmd    = CommandFor(this.LoadingProcedureName);
                reader = ExecuteReader(cmd);
             
                // Each row becomes one object, in the order the procedure returns the rows; no
                // sorting by DisplayOrder happens here.
                while (reader.Read())
                {
                    oid         = reader.GetInt64(FLD_OID);
                    description = reader.GetString(FLD_DESCRIPTION);
                    timestamp   = reader.GetRowVersion(FLD_VERSION);
                    displayOrder = reader.GetInt64(FLD_DISPLAY_ORDER);
                    active      = reader.GetBoolean(FLD_ACTIVE);

                    // The argument array must follow the constructor's parameter order: oid,
                    // version, description, display order, active.
                    ReferenceValueType referenceValue = (ReferenceValueType)continent.Invoke(new object[] {oid, timestamp, description, displayOrder, active});

                    referenceValues.Add(referenceValue);
                }
                
                // The list is cached only after every row has been read, so a failure partway
                // through caches nothing.
                this.CacheItem(CACHE_KEY_LIST_OF_VALUES, referenceValues);
            } 
            catch (Exception)
            {
                throw;
            }
            finally
            {
                //Close out open connections
                this.Close(reader);
                // Runs whether or not loading succeeded, so the reader and command are closed even
                // when an exception propagates.
                this.Close(cmd);
            }
        }     
    }
}
