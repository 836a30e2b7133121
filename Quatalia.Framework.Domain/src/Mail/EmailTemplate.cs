using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.Net.Mail;

using Quatalia.Framework.Domain.Exceptions;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Mail
{
	/// <summary>
	/// Defines an e-mail with tags that are subsituted on runtime. E-mail Templates are persistent.
	/// </summary>
	[Serializable]
	public class EmailTemplate : PersistentModel
	{
		#region Fields
		private string i_TemplateName = null;
		private string i_Description = null;
		private string i_Subject = null;
		private string i_Body = null;

		// Must be initialized.
		private Hashtable i_Tags = null;
		#endregion

		#region Public methods

		public TemplateTag AddTag( TemplateTag aTag )
		{
			// Hashtable.Add throws ArgumentException on a duplicate name, so each tag name can be
			// added only once. Both constructors create the tag table.
			this.primTags.Add( aTag.Name, aTag );

			return aTag;
		}

		/// <summary>
		/// Substitution works on Subject and Body of this template and restores them afterwards,
		/// so the template can be reused. Tags are replaced in Hashtable order, which is not defined.
		/// </summary>
		public MailMessage SubstituteWith( Hashtable substitutions )
		{
			MailMessage message = new MailMessage();
			string originalSubject = Subject;
			string originalBody = Body;

			try
			{
				SubstituteSubjectWith( substitutions );
				message.Subject = Subject;

				SubstituteBodyWith( substitutions );
				message.Body = Body;
			}
			finally
			{
				Subject = originalSubject;
				Body = originalBody;
			}

			return message;
		}
		#endregion

		#region Properties
		public string TemplateName
		{
			get{ return this.i_TemplateName; }
			set{
				this.i_TemplateName = value; }
		}
		public string Description
		{
			get{ return this.i_Description; }
			set{ this.i_Description = value; }
		}
		public string Subject
		{
			get{ return this.i_Subject; }
			set{ this.i_Subject = value; }
		}
		public string Body
		{
			get{ return this.i_Body; }
			set{ this.i_Body = value; }
		}

		/// <summary>
		/// These are the values of the tag table, which is keyed by tag name.
		/// </summary>
		public ICollection Tags
		{
			get{ return this.primTags.Values; }
		}
		#endregion

		#region Protected & private methods

		/// <summary>
		/// Format the subject of the e-mail with the dynamic values obtained at runtime.
		/// </summary>	
		protected void SubstituteSubjectWith( Hashtable substitutions )
		{
			// Replace all tags with their substitution values.
			foreach( DictionaryEntry tag in substitutions )
			{
				// Every key and value is rendered with ToString, so a null value throws
				// NullReferenceException.
				this.Subject = this.Subject.Replace( tag.Key.ToString(), tag.Value.ToString() );
			}
		}

		protected string SubstituteAsList( ICollection list )
		{
			StringBuilder substitution = new StringBuilder();

			// Every element must be a string, or the foreach throws InvalidCastException. Each
			// item ends with a newline, so {"a","b"} gives "a\nb\n".
			foreach( string item in list )
			{
				substitution.Append( item );
				substitution.Append( "\n" );
			}
			
			return substitution.ToString();
		}

		/// <summary>
		/// Format the body of the e-mail with the dynamic values obtained at runtime.
		/// </summary>
		protected void SubstituteBodyWith( Hashtable substitutions )
		{
			// Replace all tags with their substitution values.
			foreach( DictionaryEntry tagEntry in substitutions )
			{
				// If a value is a collection, substitute it with a formatted list.
				if ( tagEntry.Value is ICollection )
				{
					// Collections become lists only in the body. The subject uses ToString for
					// every value.
					this.Body = this.Body.Replace( tagEntry.Key.ToString(), SubstituteAsList( (ICollection)tagEntry.Value ) );
				}
				else
				{
					this.Body = this.Body.Replace( tagEntry.Key.ToString(), tagEntry.Value.ToString() );
				}
			}
		}

		protected Hashtable primTags
		{
			get{ return this.i_Tags; }
			set{ this.i_Tags = value;}
		}
		#endregion

        #region Constructors and Initialization
        public EmailTemplate()
        {
			this.primTags = new Hashtable();
        }

		public EmailTemplate(long OID, string templateName, string description, string subject, string body, byte[] Timestamp) : base( OID, Timestamp )
		{
			this.TemplateName = templateName;
			this.Description = description;
			this.Subject = subject;
			this.Body = body;
			this.primTags = new Hashtable();
		}
        #endregion
	}
}
