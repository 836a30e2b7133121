using System;
namespace Quatalia.Framework.Domain.Mail
{
	/// <summary>
	/// <para>
	/// Title: Domain Entity TemplateTag Class.
	/// </para>
	/// <para>
	/// Description:  Template replacement tags and their meaning.
	/// </para>
	/// </summary>
	/// <pattern>Domain Entities</pattern>
	[Serializable]
	public class TemplateTag : Quatalia.Framework.Persistence.PersistentModel
	{
		#region Data Members

		/// <summary>Template tag name.</summary>
		private String i_Name;

		/// <summary>Template tag def.</summary>
		private String i_Description;

		#endregion Data Members

		#region Properties

		/// <summary>
		/// Gets or sets the template tag name.
		/// </summary>
		/// <value>Template tag name.</value>
		public String Name
		{
			// Unlike the credential fields, null is not mapped to empty here. A tag built with the
			// parameterless constructor returns null until Name is set.
			get { return i_Name; }
			set { i_Name = value; }
		}

		/// <summary>
		/// Gets or sets the template tag description or definition.
		/// </summary>
		/// <value>Template tag description.</value>
		public String Description
		{
			get { return i_Description; }
			set { i_Description = value; }
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public TemplateTag()
		{}

		/// <summary>
		/// Constructor for reconstituting an existing Template Tag from the data store.
		/// </summary>
		/// <param name="OID">Unique identifier.</param>
		/// <param name="name">Template tag name.</param>
		/// <param name="description">Template tag description.</param>
		/// <param name="Timestamp">Template Timestamp.</param>
		public TemplateTag(long OID, String name, String description, byte[] Timestamp)
			: base(OID, Timestamp)
		{
			// This runs after the base constructor has received the identifier and timestamp. Name
			// and description are stored exactly as passed, including null.
			Name = name;
			Description = description;
		}

		#endregion Constructor
	}
}
