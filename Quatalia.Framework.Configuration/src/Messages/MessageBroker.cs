using System;
using System.Data;
using System.Data.SqlClient;
using Quatalia.Framework.Configuration.Messages.Exceptions;
using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Persistence.Exceptions;

namespace Quatalia.Framework.Configuration.Messages
{
	/// <summary>Concrete broker for persistence of a Message's message state.</summary>
	[Serializable()]
	public class MessageBroker : AbstractBroker
	{
		private const string FIELD_OID					= "OID";
		private const string FIELD_TEXT					= "Text";
		private const string FIELD_VERSION				= "timestamp";

		private const string PARM_OID					= "@oid";
		private const string PARM_TEXT					= "@text";
		private const string PARM_VERSION				= "@timestamp";

		private const string SP_GET_MESSAGES			= "AllMessages";
		private const string SP_SAVE_MESSAGE			= "SaveMessage";

		/// <summary>
		/// Loads every message through the AllMessages procedure. An empty result gives an empty
		/// catalog.
		/// </summary>
		public MessageCatalog Messages()
		{
			MessageCatalog retVal = new MessageCatalog();

			SafeReader reader = null;
			SqlCommand cmd = null;
			try
			{
				cmd = CommandFor(SP_GET_MESSAGES);
				cmd.CommandType = CommandType.StoredProcedure;

				reader = ExecuteReader(cmd);
				while (reader.Read())
				{
					Message message = MessageFrom(reader);
					retVal.Add(message);
				}
			}
			catch (Exception ex)
			{
                // Any failure, including one while reading rows, is written to standard error and
                // wrapped as a Critical MessageBrokerException.
                String error = string.Format(MessageBrokerException.ERR_ALL_MESSAGES, ex.Message);
				Console.Error.WriteLine(ex);
				throw new MessageBrokerException(error, ex, Severity.Critical);
			}
			finally
			{
				Close(reader);
				Close(cmd);
			}
			return retVal;
		}


		/// <summary>Saves the Message to the underlying persistence mechanism.</summary>
		/// <param name="aMessage">The Message to save.</param>
		/// <returns>Message</returns>
		public Message Save(Message aMessage)
		{
			SqlCommand cmd = null;
			SafeReader reader = null;
			try
			{
				cmd = CommandFor(SP_SAVE_MESSAGE);
				cmd.Parameters.AddWithValue(PARM_OID, aMessage.Oid);
				// The current version goes with the save. The tests expect a stale version to
				// raise RecordContentionException.
				cmd.Parameters.AddWithValue(PARM_VERSION, aMessage.Version);
				cmd.Parameters.AddWithValue(PARM_TEXT, aMessage.Text);

				reader = ExecuteReader(cmd);
				if (reader.Read())
				{
					// Updates the passed message in place, so the returned object is the same
					// instance.
					aMessage.Oid = reader.GetInt64(FIELD_OID);
					aMessage.Version = reader.GetRowVersion(FIELD_VERSION);
				}
				else
				{
					// Thrown inside the try, so the general catch below rewraps it as a
					// MessageBrokerException.
					throw new PersistenceException("Unable to save message", Severity.Critical);
				} // end-if

			}
			catch (RecordContentionException ex)
			{
				Message updated = MessageWith(aMessage.Oid);     
				ex.UpdatedObject = updated;
				throw;
			}
			catch (Exception ex)
			{
				string error = string.Format(MessageBrokerException.ERR_SAVE_MESSAGE, ex.Message);
				throw new MessageBrokerException(error, ex, Severity.Critical);
			}
			finally
			{
				Close(reader);
				Close(cmd);
			}
			return aMessage;
		}


		/// <summary>Inflates a Message from the current row in a SafeReader.</summary>
		/// <param name="reader">A SafeReader containing Message state.</param>
		/// <returns>Message</returns>
		private Message MessageFrom(SafeReader reader)
		{
			long oid = reader.GetInt64(FIELD_OID);
			byte[] timestamp = (byte[])reader.GetRowVersion(FIELD_VERSION);
			string text = reader.GetString(FIELD_TEXT);
			Message retVal = new Message(oid, text, timestamp);
			
			return retVal;
		}


		/// <summary>Retreives a Message by key.</summary>
		/// <param name="oid">The key for the Messages to find.</param>
		/// <returns>Message</returns>
		private Message MessageWith(long oid)
		{
			
			// Reloads the whole catalog for a single lookup.
			MessageCatalog messages = Messages();
			Message retVal = null;
			try
			{
				// this indexer throws and exception if the key is not found
                retVal = messages[oid];
			}
			catch 
			{
				// Any failure in the lookup yields null rather than an exception.
				retVal = null;
			}
			return retVal;

		}


		#region Constructors

		/// <summary>Public constructor.</summary>
		/// <param name="connectionString"></param>
		public MessageBroker(string connectionString) : base (connectionString){}

		/// <summary>Public constructor.</summary>
		/// <param name="txn"></param>
		public MessageBroker(SqlTransaction txn) : base(txn){}

		#endregion
	}
}
