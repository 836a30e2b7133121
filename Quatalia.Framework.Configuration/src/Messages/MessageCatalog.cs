using System;
using System.Collections;
using Quatalia.Framework.Configuration.Messages.Exceptions;

namespace Quatalia.Framework.Configuration.Messages
{
	/// <summary>
	/// The application's messages, keyed by oid: adding a message whose oid is already held
	/// replaces that entry. The catalog in use is kept in the static Messages property.
	/// </summary>
	[Serializable()]
	public class MessageCatalog
	{
		#region Fields
		private static MessageCatalog c_Messages = new MessageCatalog();
		private Hashtable i_Messages = new Hashtable();
		#endregion

		#region Properties

		/// <summary>
		/// The catalog the application uses, e.g. the one MessageBroker.Messages loaded.
		/// </summary>
		public static MessageCatalog Messages
		{
			get { return c_Messages;  }
			set { c_Messages = value; }
		}

		public int Count
		{
			get { return i_Messages.Count; }
		}

		/// <summary>
		/// The message with the given oid, as MessageWith.
		/// </summary>
		public Message this[long oid]
		{
			get { return MessageWith(oid); }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds the message under its oid, replacing any message held under the same oid.
		/// </summary>
		public void Add(Message message)
		{
			i_Messages[message.Oid] = message;
		}

		/// <summary>
		/// Removes the message held under the given message's oid; nothing happens when none is.
		/// </summary>
		public void Remove(Message message)
		{
			i_Messages.Remove(message.Oid);
		}

		/// <summary>
		/// The message with the given oid; throws MessageNotFoundException, with the oid in its
		/// context under Message.CONTEXT_OID, when the catalog holds none.
		/// </summary>
		public Message MessageWith(long oid)
		{
			Message retVal = i_Messages[oid] as Message;
			if (retVal == null)
			{
				MessageNotFoundException ex = new MessageNotFoundException();
				ex.AddContextItem(Message.CONTEXT_OID, oid.ToString());
				throw ex;
			}
			return retVal;
		}
		#endregion

		#region Constructors

		public MessageCatalog()
		{
		}
		#endregion
	}
}
