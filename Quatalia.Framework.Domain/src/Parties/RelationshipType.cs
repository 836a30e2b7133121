namespace Quatalia.Framework.Domain.Parties {
    using System;
    using Quatalia.Framework.Persistence;

    /// <summary>
    /// Describes a <code>Relationship</code> between <code>Parties</code>. Examples
    /// include the generic relationships of Subsidiary/Parent and the more specific
    /// relationship of Insured/Principal within an Insurance Company.
    /// </summary>
    /// <remarks>
    /// Relationships are directed, symmetric associations from one <code>Party</code>
    /// to another. There are two sides of every relationship. For example consider
    /// an Employee/Employer relationship. One side of the relationship is "Employee"
    /// and describes the <code>Employer</code>'s relationship to a particular 
    /// <code>Employee</code>. The opposite is true. The idea is to provide a generic
    /// description of the two sides of the relationship. Other examples include
    /// Subsidiary/Parent etc. </p>
    /// </remarks>
    [Serializable]
    public class RelationshipType : ReferenceValue {
        /// <summary>
        /// Instantiates a new <code>RelationshipType</code> from database storage with version information.
        /// </summary>
        /// <param name="oid">The primary identifier of the RelationshipType in the database.</param>
        /// <param name="description">The description of the RelationshipType.</param>
        /// <param name="version">The version of the RelationshipType in the database used for optimistic concurrency.</param>
        public RelationshipType(long oid, string description, byte[] version) : base(oid, description, version) {}

        /// <summary>
        /// Instantiates a new <code>RelationshipType</code> from database storage without version information.
        /// </summary>
        /// <param name="oid">The primary identifier of the RelationshipType in the database.</param>
        /// <param name="description">The description of the RelationshipType.</param>
        public RelationshipType(long oid, string description) : base(oid, description) {}

        /// <summary>
        /// Instantiates a new <code>RelationshipType</code> that has not yet been persisted to the database.
        /// </summary>
        /// <param name="description">The description of the RelationshipType.</param>
        public RelationshipType(string description) : base(description) {}

        /// <summary>
        /// A public parameterless constructor is kept only so the type can be serialized. The
        /// Obsolete attribute warns any direct callers.
        /// </summary>
        [Obsolete("Required for serialization but should not be directly used by consumers.")]
        public RelationshipType() {}
    }
}
