using System;
using System.Collections;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// Kinds of kinship kept in a static registry keyed by description. The nineteen constants
	/// below are registered when the class is first used.
	/// </summary>
	[Serializable]
	public class Kinship : ReferenceValue
	{
        /// <summary>
        /// These strings are the registry keys and must match exactly, including case and the
        /// underscore in SIGNIFICANT_OTHER.
        /// </summary>
        public const string DAUGHTER = "Daughter";
		public const string SON = "Son";
        public const string FAMILY = "Family";
        public const string FRIEND = "Friend";
        public const string SPOUSE = "Spouse";
        public const string SIGNIFICANT_OTHER = "Significant_Other";
        public const string LEGAL_GUARDIAN = "Legal Guardian";
        public const string FOSTER_PARENT = "Foster Parent";
        public const string GUARD = "Guard";
        public const string SIBLING = "Sibling";
        public const string CAREGIVER = "Caregiver";
        public const string CONSERVATOR = "Conservator";
        public const string GRANDCHILD = "Grandchild";
        public const string GRANDPARENT = "Grandparent";
        public const string OTHER = "Other";
        public const string SELF = "Self";
        public const string MOTHER = "Mother";
        public const string FATHER = "Father";
        public const string UNKNOWN = "Unknown";

        /// <summary>
        /// Maps a description to its registered Kinship. Keys are compared as ordinary strings, so
        /// case matters.
        /// </summary>
        private static Hashtable c_KnownTypesOfKinship = null;

        /// <summary>
		/// Returns an instance of <code>Kinship</code>.
		/// </summary>
        /// <param name="description">For the kinship.</param>
        /// <returns>Of <code>Kinship</code> that has the supplied <code>Description</code>.</returns>
        /// <requires>
        /// description cannot be null.
        /// </requires>
        public static Kinship With(string description)
		{
			// An unknown description is added to the registry, not rejected.
			return Register(description);
		}

        private static Kinship Register(string description)
        {
            // A null description returns an unregistered instance from the parameterless
            // constructor, and the registry is left unchanged.
            if (description != null)
            {
                Kinship kinshipType = KnownTypesOfKinship[description] as Kinship;

                if (kinshipType == null)
                {
                    // The oid is the registry size plus one, so the first registration gets 1 and
                    // the nineteenth gets 19.
                    long nextKinshipIndex = KnownTypesOfKinship.Count + 1;

                    kinshipType = new Kinship(nextKinshipIndex, description);

                    lock (KnownTypesOfKinship.SyncRoot)
                    {
                        KnownTypesOfKinship[description] = kinshipType;
                    }
                }

                // Hands out the result of Clone, not the stored instance itself.
                return kinshipType.Clone() as Kinship;
            }

            return new Kinship();
        }

        private static Hashtable KnownTypesOfKinship
        {
            get { return c_KnownTypesOfKinship; }
            set { c_KnownTypesOfKinship = value; }
        }

        /// <summary>
        /// Creates a new instance of Kinship.
        /// </summary>
        /// <param name="oid">The oid being set.</param>
        /// <param name="description">The description being set.</param>
        /// <param name="version">The version being set.</param>
        /// <requires>
        /// description is not null.
        /// version is not null.
        /// </requires>
		/// <ensures>
		///	This instance is initialized to the values supplied.
		/// </ensures>
        public Kinship(long oid, string description, byte[] version)
            : base(oid, description, version)
        {
            // Empty.
        }

        /// <summary>
        /// Creates a new instance of Kinship.
        /// </summary>
        /// <param name="oid">The oid being set.</param>
        /// <param name="description">The description being set.</param>
        /// <requires>
        /// description is not null.
        /// </requires>
        /// <ensures>
		///	This instance is initialized to the values supplied.
        /// </ensures>
        public Kinship(long oid, string description)
            : base(oid, description)
        {
            // Empty.
        }

        /// <summary>
        /// Creates a new instance of Kinship.
        /// </summary>
        /// <param name="description">The description being set.</param>
        /// <requires>
        /// description is not null.
        /// </requires>
        /// <ensures>
        ///	This instance is initialized to the values supplied.
        /// </ensures>
        public Kinship(string description)
            : base(description)
        {
            // Empty.
        }

        /// <summary>
        /// Creates a new instance of Kinship.
        /// </summary>
        /// <param name="oid">The oid being set.</param>
        /// <ensures>
        ///	This instance is initialized to the values supplied.
        /// </ensures>
        public Kinship(long oid)
            : base(oid)
        {
            // Empty.
        }
		
		/// <summary>
		/// Creates a new instance of <code>Kinship</code>.
		/// </summary>
        [Obsolete("Required for serialization but should not be directly used by consumers.")]
        public Kinship()
			: base()
		{
			// Empty.
		}

        /// <summary>
        /// The registration order fixes the oids: DAUGHTER is 1, FAMILY is 3 and UNKNOWN is 19.
        /// Reordering or inserting entries changes every later oid.
        /// </summary>
        static Kinship()
        {
            // The table must exist before the first Register call, because Register reads it
            // immediately.
            KnownTypesOfKinship = new Hashtable();

            Register(DAUGHTER);
            Register(SON);
            Register(FAMILY);
            Register(FRIEND);
            Register(SPOUSE);
            Register(SIGNIFICANT_OTHER);
            Register(LEGAL_GUARDIAN);
            Register(FOSTER_PARENT);
            Register(GUARD);
            Register(SIBLING);
            Register(CAREGIVER);
            Register(CONSERVATOR);
            Register(GRANDCHILD);
            Register(GRANDPARENT);
            Register(OTHER);
            Register(SELF);
            Register(MOTHER);
            Register(FATHER);
            Register(UNKNOWN);
        }
	}
}
