using System;
using NUnit.Framework;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Security {

	/// <summary>Unit tests for the RoleRelationship class.</summary>
	[TestFixture]
	public class RoleRelationshipTests {

		#region SetUp and TearDown

		/// <summary>SetUp method for this test suite.</summary>
		[SetUp]
		public void SetUpRoleRelationshipTests() {
			// Do nothing for now.
		}

		/// <summary>TearDown method for this test suite.</summary>
		[TearDown]
		public void TearDownRoleRelationshipTests() {
			// Do nothing for now.
		}

		#endregion

		#region Constructor tests

		/// <summary>Test the default constructor.</summary>
		[Test]
		public void TestDefaultConstructor() {
			RoleRelationship relationship = new RoleRelationship();
			// The default constructor fills every member with an object, never null.
			Assert.IsNotNull(relationship.User);
			Assert.IsNotNull(relationship.OrganizationalUnit);
			Assert.IsNotNull(relationship.Role);
			Assert.IsNotNull(relationship.Type);
		}

		/// <summary>Test the Relationship Type property.</summary>
		[Test]
		public void TestRelationshipType() {
			RoleRelationship relationship = new RoleRelationship();
			// The relationship type's description always follows the class name, even after a type
			// with an empty description is assigned.
			Assert.AreEqual(relationship.Type.Description, relationship.GetType().Name);
			RelationshipType type = new RelationshipType(string.Empty);
			relationship.Type = type;
			Assert.AreEqual(relationship.Type.Description, relationship.GetType().Name);
		}

		#endregion
	}
}
