/*
 * NUnit fixture that checks the Party entity: its constructors and properties, adding, removing
 * and finding contact points, relationships, and XML serialization. SetUp builds a fresh Party
 * named TEST_NAME1 for every test, and TearDown clears it, so no test sees another's changes. The
 * contact-point tests check that the add and remove methods hand back the instance they were
 * given. Lookups by type description return null for a type the party lacks. When a type's contact
 * point exists but its address has been removed, AddressFor throws ContactURINotFoundException
 * instead. TestXmlSerialization calls TestLocatingContactPoints first, so it serializes a party
 * that already has contact points.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using NUnit.Framework;

using Quatalia.Framework;
using Quatalia.Framework.Persistence;
using Quatalia.Framework.Domain.Parties;
using Quatalia.Framework.Domain.Parties.Exceptions;

namespace Quatalia.Framework.Domain.Parties {
  /// <summary>
  ///  Tests for the <c>Party</c> entity.
  /// </summary>
  [TestFixture]
  public class PartyTests {
	
		#region Constants

    private const int EMPTY_LIST         = 0;
		private static byte[] NEW_VERSION = new byte [8];
		
    private const long NEW_OID           = 0L;
    /// <summary>
    /// Used as an explicit oid, both in the full constructor and when setting Oid directly.
    /// </summary>
    private const long EMPLOYEE_ID       = 123456L;


    private const string TEST_NAME1      = "Name One";
    private const string TEST_NAME2      = "Name Two";

		#endregion


		#region Instance Variables 

    private Party i_DefaultParty; // defaultParty instance to reduce reety 

		#endregion

		
    /// <summary>
    /// Initializes the default <c>Company</c> for testing purposes.
    /// </summary>
    [SetUp] public void SetUpPartyTests() {
      Party aParty = new Party (TEST_NAME1);
      
      // These asserts confirm what every test relies on: a party built from a name alone starts
      // with no relationships and no contact points.
      Assert.AreEqual (0, aParty.Relationships.Count);
      Assert.AreEqual (0, aParty.ContactPoints.Count);
      
      DefaultParty = aParty;
    }  // SetUpPartyTests


    /// <summary>
    /// Resets the default <c>Party</c> for testing purposes.  
    /// </summary>
    [TearDown] public void TearDownPartyTests() {
      DefaultParty = null;
    }  // TearDownPartyTests
    
    #region Test 'Constructors'
    /// <summary>
    /// Tests the constructors for the <c>Party</c> entity.
    /// </summary>
    [Test] public void TestConstructors() {
      Party aParty = new Party (TEST_NAME1);
      // The name-only constructor leaves the oid at PersistentModel.NEW_OID rather than assigning
      // one.
      Assert.AreEqual (PersistentModel.NEW_OID ,  aParty.Oid);
      Assert.AreEqual (TEST_NAME1, aParty.Name);
      Assert.AreEqual (0, aParty.Relationships.Count);
      Assert.AreEqual (0, aParty.ContactPoints.Count);
      
      // The full constructor takes an oid, version bytes and a name, and must keep the oid it is
      // given.
      aParty = new Party (EMPLOYEE_ID, NEW_VERSION, TEST_NAME2); 
      Assert.AreEqual (EMPLOYEE_ID, aParty.Oid);
      Assert.AreEqual (TEST_NAME2, aParty.Name);
      Assert.AreEqual (0, aParty.Relationships.Count);
      Assert.AreEqual (0, aParty.ContactPoints.Count);

    } // end TestConstructors
    #endregion
    
    #region Test "Properties'
    [Test] public void TestProperties() {
      DefaultParty.Oid = EMPLOYEE_ID;
      Assert.AreEqual (EMPLOYEE_ID, DefaultParty.Oid);

      DefaultParty.Name = TEST_NAME2;
      Assert.AreEqual (TEST_NAME2, DefaultParty.Name);

    } // end TestProperties
    #endregion
    
    #region Test 'ContactPoints'

    [Test] public void TestContactPoints () {
      Party p = DefaultParty;
      
      Assert.AreEqual (0, p.ContactPoints.Count);
      
      // This contact point has an address and a phone but no Type.
      ContactPoint cpOriginal = new ContactPoint ();
      cpOriginal.Address = new Address ("8277 FM455", "Celina", "TX", "75252");
      cpOriginal.Phone   = new PhoneNumber ("202.456.1414");

      ContactPoint cpAdded = p.AddContactPoint (cpOriginal);
      
      Assert.AreEqual (1, p.ContactPoints.Count);
      // AreSame checks identity, so AddContactPoint must store and return the caller's object
      // rather than a copy.
      Assert.AreSame (cpOriginal, cpAdded);

      ContactPoint cpRemoved = p.RemoveContactPoint (cpOriginal);
      
      Assert.AreEqual (0, p.ContactPoints.Count);
      Assert.AreSame (cpOriginal, cpRemoved);

    }
    
    [Test] public void TestAddingAndRemovingCompositeContactPoint () {
      Party p = DefaultParty;
      
      Assert.AreEqual (0, p.ContactPoints.Count);
      
      ContactPoint cpOriginal = new ContactPoint ();
      // Unlike the previous test, this contact point has a "Home" type, so it can later be matched
      // by description.
      cpOriginal.Type    = TypeOfContactPoint.With ("Home");
      cpOriginal.Address = new Address ("8277 FM455", "Celina", "TX", "75252");
      cpOriginal.Phone   = new PhoneNumber ("202.456.1414");
      

      ContactPoint cpAdded = p.AddContactPoint (cpOriginal);
      
      Assert.AreEqual (1, p.ContactPoints.Count);
      Assert.AreSame (cpOriginal, cpAdded);

      ContactPoint cpRemoved = p.RemoveContactPoint (cpOriginal);
      Assert.AreEqual (0, p.ContactPoints.Count);
      Assert.AreSame (cpOriginal, cpRemoved);

      // After the removal, adding an address and then a phone under "Home" still leaves exactly
      // one contact point. The second call fills the point the first one created.
      Address addedAddress = p.AddAddress ("Home", 
                                           cpOriginal.Address);
      PhoneNumber addedPhone = p.AddPhoneNumber ("Home", 
                                                 cpOriginal.Phone);

      Assert.AreEqual (1, p.ContactPoints.Count);
      Assert.AreSame (cpOriginal.Address, addedAddress);
      Assert.AreSame (cpOriginal.Phone, addedPhone);
    }
    
    [Test] public void TestLocatingContactPoints () {
      // Lookups below take either the type object (FindContactPoint) or its Description string
      // (AddressFor and the rest).
      TypeOfContactPoint homeType = TypeOfContactPoint.With ("Home");
      TypeOfContactPoint workType = TypeOfContactPoint.With ("Work");
      Party p           = DefaultParty;
      ContactPoint cp   = new ContactPoint ();
      cp.Address        = new Address ("8277 FM455", "Celina", "TX", "75252");
      cp.Phone          = new PhoneNumber ("202.456.1414");
      cp.EMailAddress   = new EMailAddress ("nospam@nospam.com");
      cp.Type           = homeType;
      
      p.AddContactPoint (cp);
      Assert.IsTrue (p.HasContactPoint (cp));
      Assert.AreSame (cp, p.FindContactPoint (homeType));
      Assert.AreSame (cp.Address, p.AddressFor (homeType.Description));
      Assert.AreSame (cp.EMailAddress, p.EmailAddressFor (homeType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (homeType.Description));
      // The party has no "Work" contact point yet, so every lookup for it returns null rather than
      // throwing.
      Assert.IsNull (p.FindContactPoint (workType));
      Assert.IsNull (p.AddressFor (workType.Description));
      Assert.IsNull (p.EmailAddressFor (workType.Description));
      Assert.IsNull (p.PhoneNumberFor (workType.Description));

      // Adding the home address under "Work" creates a second contact point and leaves the home
      // one untouched. The same Address object can then be reached under both descriptions.
      p.AddAddress (workType.Description, cp.Address);
      Assert.AreSame (cp, p.FindContactPoint (homeType));
      Assert.AreSame (cp.Address, p.AddressFor (homeType.Description));
      Assert.AreSame (cp.EMailAddress, p.EmailAddressFor (homeType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (homeType.Description));
      Assert.IsNotNull (p.FindContactPoint (workType));
      Assert.AreSame (cp.Address, p.AddressFor (workType.Description));

      // The phone joins the "Work" contact point that AddAddress created, so its address is still
      // found.
      p.AddPhoneNumber (workType.Description, cp.Phone);
      Assert.AreSame (cp, p.FindContactPoint (homeType));
      Assert.AreSame (cp.Address, p.AddressFor (homeType.Description));
      Assert.AreSame (cp.EMailAddress, p.EmailAddressFor (homeType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (homeType.Description));
      Assert.IsNotNull (p.FindContactPoint (workType));
      Assert.AreSame (cp.Address, p.AddressFor (workType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (workType.Description));
      
      // After this call, "Work" holds the same address, phone and e-mail objects as "Home".
      p.AddEmailAddress (workType.Description, cp.EMailAddress);
      Assert.AreSame (cp, p.FindContactPoint (homeType));
      Assert.AreSame (cp.Address, p.AddressFor (homeType.Description));
      Assert.AreSame (cp.EMailAddress, p.EmailAddressFor (homeType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (homeType.Description));
      Assert.IsNotNull (p.FindContactPoint (workType));
      Assert.AreSame (cp.Address, p.AddressFor (workType.Description));
      Assert.AreSame (cp.EMailAddress, p.EmailAddressFor (workType.Description));
      Assert.AreSame (cp.Phone, p.PhoneNumberFor (workType.Description));
    }
    
    [Test] public void TestAddingAndRemovingDuplicateContactPoints () {
      Party p = DefaultParty;
      // A single Address instance is shared by the "Home" and "Work" contact points.
      Address anAddress   = new Address ("8277 FM455", "Celina", "TX", "75252");

      TypeOfContactPoint homeType = TypeOfContactPoint.With ("Home");
      TypeOfContactPoint workType = TypeOfContactPoint.With ("Work");
      
      p.AddAddress (homeType.Description, anAddress);
      Assert.IsNotNull (p.FindContactPoint (homeType));
      Assert.AreSame (anAddress, p.AddressFor (homeType.Description));

      p.AddAddress (workType.Description, anAddress);
      Assert.IsNotNull (p.FindContactPoint (workType));
      Assert.AreSame (anAddress, p.AddressFor (workType.Description));
      
      // RemoveAddress clears only the address; both contact points stay in the party, as the next
      // two asserts show.
      p.RemoveAddress (homeType.Description);
      p.RemoveAddress (workType.Description);
      Assert.IsNotNull (p.FindContactPoint (homeType));
      Assert.IsNotNull (p.FindContactPoint (workType));
      
      // If AddressFor returns instead of throwing, the AssertionException raised by Assert.Fail is
      // caught by the general handler below. That handler fails the test again and names
      // AssertionException as the type found.
      try{
        Assert.AreSame (anAddress, p.AddressFor (homeType.Description));
        Assert.Fail ("Expected ContactURINotFoundException");
      }
      catch (ContactURINotFoundException) {
      }
      catch (Exception e) {
        Assert.Fail (string.Format ("Expected ContactURINotFoundException but found {0} instead", e.GetType().Name)); 
      }
      
      try {
        Assert.AreSame (anAddress, p.AddressFor (workType.Description));
        Assert.Fail ("Expected ContactURINotFoundException");
      }
      catch (ContactURINotFoundException) {
      }
      catch (Exception e) {
        Assert.Fail (string.Format ("Expected ContactURINotFoundException but found {0} instead", e.GetType().Name)); 
      }
    }
    
    #endregion

    [Test] public void TestXmlSerialization() {
      // Runs another test body to load DefaultParty with home and work contact points. It depends
      // on SetUp having already run for this test.
      TestLocatingContactPoints();
      
      Party party = DefaultParty;

      XmlSerializer xml = new XmlSerializer (typeof (Party));
      TextWriter text   = new StringWriter ();
      
      xml.Serialize (text, party);
      
      // The XML is only printed, so this test passes as long as Serialize does not throw.
      Console.WriteLine (text.ToString ());
      
      text.Close ();
    }

    [Test] public void TestXmlSerializationOfAContactPointWithSomeURIs() {
      // Only a phone is set under "Work": its unset Address and EMailAddress are left out.
      Party party = new Party ("Phone Only");
      party.AddPhoneNumber ("Work", new PhoneNumber ("202.456.1414"));

      TextWriter text = new StringWriter ();
      new XmlSerializer (typeof (Party)).Serialize (text, party);
      // Matching "<EMailAddress" without a closing bracket also catches a self-closing element or
      // one with attributes.
      StringAssert.Contains ("<Phone>", text.ToString ());
      StringAssert.DoesNotContain ("<EMailAddress", text.ToString ());
    }

    #region Relationship methods
    /// <summary>
    /// Tests the method(s) for the <c>Party</c> entity.
    /// </summary>
    [Test] public void TestRelationships() {
      Party p = DefaultParty;
      
      Assert.AreEqual (0, p.Relationships.Count);

      // The relationship links two other parties, and the type is built with id 1. The owning
      // party is on neither side, yet AddRelationship still accepts it.
      Relationship r = new Relationship (new RelationshipType (1L, "Emergency Contact"),
                                         new Party ("Party A"), new Party ("Party B"));

      Relationship x = p.AddRelationship (r);
      Assert.AreEqual (1, p.Relationships.Count);
      // As with contact points, AddRelationship must return the same instance it was given.
      Assert.AreSame (r, x);

      x = p.RemoveRelationship (r);
      // Removing the only relationship brings the count back to zero.
      Assert.AreEqual (0, p.Relationships.Count);
    }
    #endregion
    
    #region Properties
    /// <summary>
    /// Set by SetUp and cleared by TearDown, so each test reads the party built just for it.
    /// </summary>
    private Party DefaultParty {
      get{ return i_DefaultParty; }
      set{ i_DefaultParty = value; }
    }
    #endregion
  } // end PartyTests
}  // end namespace
