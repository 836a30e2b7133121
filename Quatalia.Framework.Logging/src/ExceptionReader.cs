/*
 * Gathers exception records from registered handlers, keyed by each handler's ToString text; Read
 * asks every handler for matches to the criteria and joins their results into one list. Instances
 * come from EnableLogReading because the constructor is protected.
 */
using System;
using System.Collections;
using System.IO;
using Quatalia.Framework.Logging.ExceptionHandlers;

namespace Quatalia.Framework.Logging
{
    /// <summary>
    /// Summary description for ExceptionReader.
    /// </summary>
    [Serializable()]
    public class ExceptionReader : TextReader
    {
        #region Fields

        private Hashtable i_Handlers;

        #endregion

        #region Constructors

        public static ExceptionReader DisableLogReading() { return null; }

        public static ExceptionReader EnableLogReading()
        {
            return new ExceptionReader();
        }
        
        protected ExceptionReader()
        {
            Handlers = new Hashtable();
        }

        #endregion

        #region Methods

        #region Hander Methods

        public void AddHandler(IExceptionHandler handler)
        {
            // Hashtable.Add throws if a handler with the same ToString text is already registered.
            Handlers.Add(handler.ToString(), handler);
        }

        public void RemoveHandler(IExceptionHandler handler)
        {
            // Removes whichever handler shares this ToString text; an unknown key is ignored.
            Handlers.Remove(handler.ToString());
        }

        #endregion

        #region Find By Methods

        public virtual ArrayList Read(ExceptionSearchCriteria criteria)
        {
            ArrayList result = new ArrayList();

            // Result order follows Hashtable enumeration, which is unspecified; with no handlers
            // an empty list is returned.
            foreach (object key in Handlers.Keys)
            {
                IExceptionHandler handler = Handlers[key] as IExceptionHandler;
                result.AddRange(handler.ExceptionsFor(criteria));
            }

            return result;
        }
        
        #endregion

        #endregion

        #region Properties 
        protected Hashtable Handlers
        {
            get { return i_Handlers; }
            set { i_Handlers = value; }
        }
        #endregion
    }
}
