/*
 * Tests how an application absorbs the roles and privileges of a child application. Set-up builds
 * a parent with three roles holding two, two and one privileges, and a child with three roles.
 * Both applications define a role with the same combined name. The tests add, re-add and remove
 * the child, then count roles, privileges per role and sub-applications.
 */
namespace Quatalia.Framework.Domain.Security {
    using System;

    using NUnit.Framework;

    [TestFixture]
    public class ApplicationTests {
        #region Constants

        private const string PARENT_APP_KEY =  "ParentKey";
        private const string PARENT_APP_GUID = "ParentGUID";
        private const string PARENT_APP_NAME = "ParentApp";
        private const string PARENT_ROLE_ONE = "ParentRole1";
        private const string PARENT_ROLE_TWO = "ParentRole2";

        private const string CHILD_APP_KEY =  "ChildKey";
        private const string CHILD_APP_GUID = "ChildGUID";
        private const string CHILD_APP_NAME = "ChildApp";
        private const string CHILD_ROLE_ONE =  "ChildRole1";
        private const string CHILD_ROLE_TWO =  "ChildRole2";

        private const string COMBINED_ROLE =   "CombinedRole";

        private const string INCORRECT_VALUE_FORMAT = "Incorrect value for {0}";
        #endregion Constants

        #region Fields

        Application i_ParentApplication;
        Application i_ChildApplication;

        #endregion Fields

        [SetUp]
        public void SetUpApplicationTests() {
            // Both applications are rebuilt before every test, so additions made by one test do
            // not carry into the next.
            this.ParentApplication = CreateParentApp();
            this.ChildApplication  = CreateChildApp();
        }

        [TearDown]
        public void TearDownApplicationTests() {
        }

        #region Tests

         [Test]
       public void TestConstruction() {
           // Replaces the set-up parent with a freshly built one before asserting.
           this.ParentApplication = this.CreateParentApp();

           Assert.AreEqual(this.ParentApplication.Name, PARENT_APP_NAME,
                           String.Format(INCORRECT_VALUE_FORMAT, "Application.Name"));

           // Three roles: the two parent-only roles plus the combined role.
           Assert.AreEqual(this.ParentApplication.Roles.Count, 3,
                           String.Format(INCORRECT_VALUE_FORMAT, "Roles.Count"));
       }

       [Test]
       public void TestRoleWith() {
           Role role = this.ParentApplication.RoleWith(PARENT_ROLE_ONE);
           // The first parent role was given an Add and a Remove privilege in CreateParentApp.
           Assert.IsTrue(role.Privileges().Count == 2,
                         String.Format(INCORRECT_VALUE_FORMAT, "RoleWith.Privileges.Count"));
       }

        [Test]
        public void TestAddApplication() {
            this.ParentApplication.AddApplication(this.ChildApplication);

            // The parent's three roles plus the child's two distinct roles give five; the child's
            // combined role merges into the parent's existing one instead of becoming a sixth.
            Assert.AreEqual(this.ParentApplication.Roles.Count, 5,
                            String.Format(INCORRECT_VALUE_FORMAT, "AddApplication.Roles.Count"));

            // The merged combined role holds the parent's Add privilege and the child's Remove
            // privilege, so the count is two.
            Assert.AreEqual(this.ParentApplication.RoleWith(COMBINED_ROLE).Privileges().Count, 2,
                            String.Format(INCORRECT_VALUE_FORMAT, "AddApplication.Role.Privileges.Count"));

            Assert.AreEqual(this.ParentApplication.RoleWith(CHILD_ROLE_ONE).Privileges().Count, 2,
                            String.Format(INCORRECT_VALUE_FORMAT, "AddApplication.Role.Privileges.Count"));

            Assert.AreEqual(this.ParentApplication.Applications.Count, 1,
                            String.Format(INCORRECT_VALUE_FORMAT, "Application.Applications.Count"));
        }

        [Test]
        public void TestReAddApplication() {
            this.ParentApplication.AddApplication(this.ChildApplication);

            // Adding the same child a second time must leave every count as it was after the first
            // add: no duplicated privileges and still one sub-application.
            this.ParentApplication.AddApplication(this.ChildApplication);

            Assert.AreEqual(this.ParentApplication.RoleWith(COMBINED_ROLE).Privileges().Count, 2,
                            String.Format(INCORRECT_VALUE_FORMAT, "ReAddApplication.Role.Privileges.Count"));

            Assert.AreEqual(this.ParentApplication.RoleWith(CHILD_ROLE_ONE).Privileges().Count, 2,
                            String.Format(INCORRECT_VALUE_FORMAT, "ReAddApplication.Role.Privileges.Count"));

            Assert.AreEqual(this.ParentApplication.Applications.Count, 1,
                            String.Format(INCORRECT_VALUE_FORMAT, "Application.Applications.Count"));
        }

        [Test]
        public void TestRemoveApplication() {
            this.ParentApplication.AddApplication(this.ChildApplication);

            Assert.AreEqual(this.ParentApplication.Roles.Count, 5,
                            String.Format(INCORRECT_VALUE_FORMAT, "AddApplication.Roles.Count"));

            Assert.AreEqual(this.ParentApplication.Applications.Count, 1,
                            String.Format(INCORRECT_VALUE_FORMAT, "Application.Applications.Count"));

            this.ParentApplication.RemoveApplication(this.ChildApplication);
            // Removal keeps the five roles the merge produced. Only the child's privilege leaves
            // the combined role, and the child leaves the application list.
            Assert.AreEqual(this.ParentApplication.Roles.Count, 5,
                            String.Format(INCORRECT_VALUE_FORMAT, "RemoveApplication.Roles.Count"));

            // One privilege remains: the parent's own Add on the combined role.
            Assert.IsTrue(this.ParentApplication.RoleWith(COMBINED_ROLE).Privileges().Count == 1,
                          String.Format(INCORRECT_VALUE_FORMAT, "RemoveApplication.RoleWith"));

            Assert.AreEqual(this.ParentApplication.Applications.Count, 0,
                            String.Format(INCORRECT_VALUE_FORMAT, "Application.Applications.Count"));
        }

        [Test]
        public void TestRemoveNotAddedApplication() {
            // Removing a child that was never added leaves the parent's three roles as they were.
            this.ParentApplication.RemoveApplication(this.ChildApplication);
            Assert.AreEqual(this.ParentApplication.Roles.Count, 3,
                            String.Format(INCORRECT_VALUE_FORMAT, "RemoveNotAddedApp.Roles.Count"));
        }
        #endregion Tests

        #region Methods

        private Application CreateParentApp() {
            Application parentApp = new Application(PARENT_APP_KEY, PARENT_APP_GUID, PARENT_APP_NAME);
            Role role = new Role(PARENT_ROLE_ONE);
            role.AddPrivilege(new Privilege(Privilege.Actions.Add, 1));
            role.AddPrivilege(new Privilege(Privilege.Actions.Remove, 2));
            parentApp.AddRole(role);

            role = new Role(PARENT_ROLE_TWO);
            role.AddPrivilege(new Privilege(Privilege.Actions.Add, 3));
            role.AddPrivilege(new Privilege(Privilege.Actions.Edit, 4));
            parentApp.AddRole(role);

            role = new Role(COMBINED_ROLE);
            // Both combined roles use number 5 but differ in action, Add here and Remove in the
            // child, and the merged role is expected to keep both.
            role.AddPrivilege(new Privilege(Privilege.Actions.Add, 5));
            parentApp.AddRole(role);

            return parentApp;
        }

        private Application CreateChildApp() {
            Application childApp = new Application(CHILD_APP_KEY, CHILD_APP_GUID, CHILD_APP_NAME);
            Role role = new Role(CHILD_ROLE_ONE);
            role.AddPrivilege(new Privilege(Privilege.Actions.Add, 1));
            role.AddPrivilege(new Privilege(Privilege.Actions.Remove, 2));
            childApp.AddRole(role);

            role = new Role(CHILD_ROLE_TWO);
            role.AddPrivilege(new Privilege(Privilege.Actions.Add, 3));
            role.AddPrivilege(new Privilege(Privilege.Actions.Edit, 4));
            childApp.AddRole(role);

            // Shares its name with the parent's combined role, which makes AddApplication merge
            // the two rather than add a new role.
            role = new Role(COMBINED_ROLE);
            role.AddPrivilege(new Privilege(Privilege.Actions.Remove, 5));
            childApp.AddRole(role);

            return childApp;
        }
        #endregion Methods

        #region Properties

        Application ParentApplication {
            get{return this.i_ParentApplication;}
            set{this.i_ParentApplication = value;}
        }
        Application ChildApplication {
            get{return this.i_ChildApplication;}
            set{this.i_ChildApplication = value;}
        }
        #endregion Properties
    }
}
