/*
 * NUnit tests that pin down how Role links roles and how it reports privileges. Each test builds
 * fresh roles from the name constants, so the empty set-up and tear-down hold no shared state.
 * TestAddingMembers expects one AddMember call to update both the member list of the owner and the
 * parent list of the added role. TestPrivileges expects a role's privilege list to include
 * privileges of the roles it belongs to, computed from the current links.
 */
using System;

using NUnit.Framework;

#pragma warning disable 1591
namespace Quatalia.Framework.Domain.Security
{
    [TestFixture] public class RoleTests
    {
        #region Class Constants

        //==========================
        //  CLASS CONSTANTS
        //==========================
        private const string ROLE1 = "Role1";
        private const string ROLE2 = "Role2";
        private const string ROLE3 = "Role3";

        /// <summary>
        /// Placeholders are {0} the checked quantity, {1} the expected value and {2} the actual
        /// value.
        /// </summary>
        private const string MSG_INVALID_VALUE = "Invalid value for {0}.  Excepted {1} and found {2} instead.";
        
        #endregion // Class Constants

        #region SetUp and TearDown

        //==========================
        //  SETUP AND TEARDOWN
        //==========================

        [SetUp] public void SetUpRoleTests()
        {
        }

        [TearDown] public void TearDownRoleTests()
        {
        }

        #endregion // SetUp and TearDown

        #region Test Methods

        /// <summary>
        /// Checks that membership links are two-sided and undo cleanly, even when the roles form a
        /// loop.
        /// </summary>
        [Test] public void TestAddingMembers()
        {
            Role role1 = new Role(ROLE1);
            Role role2 = new Role(ROLE2);
            Role role3 = new Role(ROLE3);

            // Both counters move together, because every link adds one member to one role and one
            // parent to another.
            int members = 0;
            int parents = 0;

            Assert.AreEqual(members, role1.Members.Count, string.Format(MSG_INVALID_VALUE, "r1 Members count", members, role1.Members.Count));
            Assert.AreEqual(members, role2.Members.Count, string.Format(MSG_INVALID_VALUE, "r2 Members count", members, role2.Members.Count));
            Assert.AreEqual(members, role3.Members.Count, string.Format(MSG_INVALID_VALUE, "r3 Members count", members, role3.Members.Count));
            Assert.AreEqual(members, role1.Parents.Count, string.Format(MSG_INVALID_VALUE, "r1 Parents count", parents, role1.Parents.Count));
            Assert.AreEqual(members, role2.Parents.Count, string.Format(MSG_INVALID_VALUE, "r2 Parents count", parents, role2.Parents.Count));
            Assert.AreEqual(members, role3.Parents.Count, string.Format(MSG_INVALID_VALUE, "r3 Parents count", parents, role3.Parents.Count));

            // These calls form the loop role1 to role2 to role3 and back to role1, so each role
            // gains exactly one member and one parent. The test expects the loop to be accepted
            // without an error.
            role1.AddMember(role2);
            role2.AddMember(role3);
            role3.AddMember(role1);
            
            ++members;
            ++parents;

            Assert.AreEqual(members, role1.Members.Count, string.Format(MSG_INVALID_VALUE, "r1 Members count", members, role1.Members.Count));
            Assert.AreEqual(members, role2.Members.Count, string.Format(MSG_INVALID_VALUE, "r2 Members count", members, role2.Members.Count));
            Assert.AreEqual(members, role3.Members.Count, string.Format(MSG_INVALID_VALUE, "r3 Members count", members, role3.Members.Count));
            Assert.AreEqual(members, role1.Parents.Count, string.Format(MSG_INVALID_VALUE, "r1 Parents count", parents, role1.Parents.Count));
            Assert.AreEqual(members, role2.Parents.Count, string.Format(MSG_INVALID_VALUE, "r2 Parents count", parents, role2.Parents.Count));
            Assert.AreEqual(members, role3.Parents.Count, string.Format(MSG_INVALID_VALUE, "r3 Parents count", parents, role3.Parents.Count));

            // Removing the same three links must clear both sides of each link, which brings every
            // count back to zero.
            role1.RemoveMember(role2);
            role2.RemoveMember(role3);
            role3.RemoveMember(role1);

            --members;
            --parents;

            Assert.AreEqual(members, role1.Members.Count, string.Format(MSG_INVALID_VALUE, "r1 Members count", members, role1.Members.Count));
            Assert.AreEqual(members, role2.Members.Count, string.Format(MSG_INVALID_VALUE, "r2 Members count", members, role2.Members.Count));
            Assert.AreEqual(members, role3.Members.Count, string.Format(MSG_INVALID_VALUE, "r3 Members count", members, role3.Members.Count));
            Assert.AreEqual(members, role1.Parents.Count, string.Format(MSG_INVALID_VALUE, "r1 Parents count", parents, role1.Parents.Count));
            Assert.AreEqual(members, role2.Parents.Count, string.Format(MSG_INVALID_VALUE, "r2 Parents count", parents, role2.Parents.Count));
            Assert.AreEqual(members, role3.Parents.Count, string.Format(MSG_INVALID_VALUE, "r3 Parents count", parents, role3.Parents.Count));
        }
        
        /// <summary>
        /// Checks that privileges flow down from a role to the roles that are members of it.
        /// </summary>
        [Test] public void TestPrivileges()
        {
            Role role1 = new Role(ROLE1);
            Role role2 = new Role(ROLE2);
            Role role3 = new Role(ROLE3);
            
            // Builds a chain in which role2 belongs to role1 and role3 belongs to role2. Role3
            // therefore sits below both of the others.
            role1.AddMember(role2);
            role2.AddMember(role3);
            
            Privilege privilege1 = new Privilege(Privilege.Actions.View, typeof(Role));
            // privilege1 is kept in a variable so that the same instance can be passed to
            // RemovePrivilege later.
            role1.AddPrivilege(privilege1);
            role2.AddPrivilege(new Privilege(Privilege.Actions.Edit, typeof(Role)));
            role3.AddPrivilege(new Privilege(Privilege.Actions.Add, typeof(Role)));
            role3.AddPrivilege(new Privilege(Privilege.Actions.Remove, typeof(Role)));

            // Worked counts: role1 has only View (1), role2 has Edit plus View from role1 (2), and
            // role3 has Add and Remove plus Edit and View (4).
            Assert.AreEqual(1, role1.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r1 Privileges count", 1, role1.Privileges().Count));
            Assert.AreEqual(2, role2.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r2 Privileges count", 2, role2.Privileges().Count));
            Assert.AreEqual(4, role3.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r3 Privileges count", 4, role3.Privileges().Count));

            // Only role1 changes here, yet role2 and role3 are expected to lose View as well,
            // which shows that inherited privileges are not copied when they are added.
            role1.RemovePrivilege(privilege1);

            Assert.AreEqual(0, role1.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r1 Privileges count", 0, role1.Privileges().Count));
            Assert.AreEqual(1, role2.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r2 Privileges count", 1, role2.Privileges().Count));
            Assert.AreEqual(3, role3.Privileges().Count, string.Format(MSG_INVALID_VALUE, "r3 Privileges count", 3, role3.Privileges().Count));
        }

        /// <summary>
        /// For a role built from a name alone, both PrintString and DisplayString are expected to
        /// equal that name.
        /// </summary>
        [Test] public void TestPrintString()
        {
            Role role = new Role(ROLE1);
            Assert.AreEqual(ROLE1, role.PrintString);
            Assert.AreEqual(ROLE1, role.DisplayString);
        }

        #endregion // Test Methods
    }
}
#pragma warning restore 1591
