using System;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Configuration.Messages
{
	/// <summary>
	/// Summary description for Message.
	/// </summary>
	[Serializable()]
	public class Message : PersistentModel
	{
		/// <summary>
		/// The context key under which a MessageNotFoundException holds the oid looked for.
		/// </summary>
		public const string CONTEXT_OID = Exceptions.MessageNotFoundException.CONTEXT_OID;

		#region Properties

		public string Text
		{
			get { return i_Text; }
			set
			{
				// Null is swapped for an empty string, so Text, and therefore PrintString, never
				// returns null.
				i_Text = value;
				if( value == null )
				{
					i_Text = string.Empty;
				}
			}
		}
		private string i_Text;

		/// <summary>
		/// Returns the Text value
		/// </summary>
		public override string PrintString
		{
			get { return Text; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Every constructor ends in the three-argument one, so the null check in Text always runs
		/// on construction.
		/// </summary>
		public Message() : this( string.Empty )
		{}

		/// <summary>
		/// A message built from text alone gets the new-object id and version from the persistent
		/// model.
		/// </summary>
		public Message( string text ) : this( NEW_OID, text, NEW_VERSION )
		{}

		public Message( long OID, string text, Byte[] Timestamp ) : base( OID, Timestamp )
		{
			Text = text;
		}
		#endregion
	}
}
