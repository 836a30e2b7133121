using System;

namespace Quatalia.Framework.Domain.Parties
{
    /// <summary>
    /// Relationship between two Persons that always holds a Kinship.
    /// </summary>
    [Serializable]
    public class KinshipRelationship : Relationship
    {
        #region Fields

        private Kinship i_Kinship;

        #endregion

        #region Construction

        /// <summary>
        /// Parameterless constructor. Required for serialization but should never be directly called. Use one of
        /// the other constructors.
        /// </summary>
        public KinshipRelationship()
            : this(new Person(), new Person(), Kinship.With("Unknown"))
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="firstPerson">The Person from which the relationship arises.</param>
        /// <param name="secondPerson">The Person to which the relationship extends.</param>
        /// <param name="kinship">The kinship indicating how the first person is related to the second.</param>
        public KinshipRelationship(Person firstPerson, Person secondPerson, Kinship kinship)
            : base(new RelationshipType(), firstPerson, secondPerson)
        {
            // Assigning through the property means a null kinship argument becomes the "Unknown"
            // default.
            Kinship = kinship;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Type of relationship that exists between the two people.
        /// </summary>
        public override RelationshipType Type
        {
            // Built from the runtime class name on every read, so a subclass reports its own name.
            // The RelationshipType given to the base constructor is never seen through this
            // property.
            get { return new RelationshipType(GetType().Name); }
            set { /* Ignore any attempt to set. */ }
        }

        /// <summary>
        /// Kinship indicating how the first person is related to the second.
        /// </summary>
        public Kinship Kinship
        {
            get { return i_Kinship; }
            set
            {
                // A null value is replaced with "Unknown", so the getter never returns null.
                i_Kinship = value;
                if (value == null)
                {
                    i_Kinship = Kinship.With("Unknown");
                }
            }
        }
        #endregion
    }
}
