/*
 * Exercises the Address value type through NUnit: postal label formatting with a caller-supplied
 * line separator, value equality, validation, and parsing of a one-line address whose parts are
 * separated by comma-space. Each test builds its own Address objects from the shared string
 * constants, so no test depends on state left by another. The expected strings set the contract: a
 * label puts street, secondary unit, the city-state-zip line and country on separate lines, and
 * parsing fills the same six parts the six-argument constructor takes.
 */
using System;
using Quatalia.Framework.Domain;
using NUnit.Framework;

namespace Quatalia.Framework.Domain.Parties {
	[TestFixture]
	public class AddressTests {
		private const string STREET = "1234 Main St.";
		private const string STREET2 = "Apt. 1578";
		private const string CITY = "Beverly Hills";
		private const string STATE = "CA";
		private const string ZIP = "90210";
		private const string COUNTRY = "USA";
		private const string EMPTY = "";
		private const string FULL_ADDRESS = "1234 Main St., Apt. 1578, Beverly Hills, CA, 90210, USA";
		private const string FULL_ADDRESS_NO_SECONDARY_UNIT = "1234 Main St., Beverly Hills, CA, 90210, USA";
		private const string FULL_ADDRESS_NO_COUNTRY = "1234 Main St., Apt. 1578, Beverly Hills, CA, 90210";
		private const string FULL_ADDRESS_SHORT = "1234 Main St., Beverly Hills, CA, 90210";
		private const string COMMA_SEPERATOR = ", ";
		private const string SPACE = " ";
		private const string SEPERATOR = "<BR>";

		private string i_EventLog;
		private Address i_Empty;
		private Address i_StdUS;
		private Address i_StdInternational;
		private Address i_FullInternational;

		[Test]
		public void TestFormatAsPostalLabel() {
			Address fullAddress = new Address(
				STREET, STREET2, CITY, STATE, ZIP, COUNTRY);

			// The full label uses three separators: street, then secondary unit, then "city, state
			// zip", then country.
			string expected = "1234 Main St.<BR>Apt. 1578<BR>"
				+ "Beverly Hills, CA 90210<BR>USA";


			Assert.AreEqual(expected, fullAddress.AsPostalLabelUsing(SEPERATOR),
				"Full Address Test failed.");

			Address emptyAddress = new Address(
				"", "", "", "", "", "");

			// Six empty parts are expected to give exactly one separator, not the three the full
			// layout uses.
			string emptyExpected = SEPERATOR;

			Assert.AreEqual(emptyExpected,
				emptyAddress.AsPostalLabelUsing(SEPERATOR),
				"Empty Address Test failed.");

			Address noState = new Address(
				STREET, STREET2, CITY, "", ZIP, COUNTRY);

			// With no state, the comma after the city is dropped as well, giving "Beverly Hills
			// 90210" on the middle line.
			string noStateExpected = "1234 Main St.<BR>Apt. 1578"
				+ "<BR>Beverly Hills 90210<BR>USA";

			Assert.AreEqual(noStateExpected,
				noState.AsPostalLabelUsing(SEPERATOR),
				" No State Address Test failed.");

			Address noCity = new Address(
				STREET, STREET2, "", STATE, ZIP, COUNTRY);

			// With no city, the middle line starts at the state, "CA 90210", with no leading comma
			// or space.
			string noCityExpected = "1234 Main St.<BR>Apt. 1578<BR>CA 90210"
				+ "<BR>USA";

			Assert.AreEqual(noCityExpected,
				noCity.AsPostalLabelUsing(SEPERATOR),
				"No City Address Test failed.");
		}

		[Test]
		public void TestEquality() {

			// The one-line constructor must parse FULL_ADDRESS into the same six parts as the next
			// instance, so the two compare equal while staying distinct objects.
			Address address = new Address(FULL_ADDRESS);
			Address addressTest = new Address(STREET, STREET2, CITY, STATE, ZIP, COUNTRY);
            // This differs only by an empty secondary unit, so equality has to compare that part
            // too.
            Address addressWithIdenticalAddressButNoSecondaryUnit = new Address(STREET, string.Empty, CITY, STATE, ZIP, COUNTRY);

			Assert.AreEqual(address, address);
			Assert.AreEqual(addressTest, addressTest);
			Assert.AreEqual(address, addressTest);
			Assert.AreNotSame(address, addressTest);
			Assert.AreNotEqual(address, addressWithIdenticalAddressButNoSecondaryUnit);
		}

		[Test]
		public void TestEqualityWithForeignObjects() {

			Address address = new Address(FULL_ADDRESS);
			String addressString = FULL_ADDRESS;

			// A string holding the same text must not match, so equality depends on the type of
			// the other object as well as its content.
			Assert.AreNotEqual(address, addressString);
			Assert.AreNotSame(address, addressString);
		}

		[Test]
		public void TestEqualityWithNullContactPoints() {

			Address address = new Address(FULL_ADDRESS);
			Address nullAddress = null;

			// A null address must never count as equal to a real one.
			Assert.AreNotEqual(address, nullAddress);
			Assert.AreNotSame(address, nullAddress);
		}

		[Test]
		public void TestValidation() {

			Address address = new Address(FULL_ADDRESS);

			// FULL_ADDRESS fills all six parts, and Validate is expected to accept it.
			Assert.IsTrue(address.Validate());
		}

		[Test]
		public void TestParsing() {

			// One instance is reused for all four Parse calls, so each call must overwrite earlier
			// parts: the secondary unit holds "Apt. 1578" after the first parse and must read back
			// as empty after the second.
			Address address = new Address();

			address.Parse(FULL_ADDRESS);

			Assert.AreEqual(STREET, address.DeliveryAddress);
			Assert.AreEqual(STREET2, address.SecondaryUnit);
			Assert.AreEqual(CITY, address.City);
			Assert.AreEqual(STATE, address.Province);
			Assert.AreEqual(ZIP, address.PostalCode);
			Assert.AreEqual(COUNTRY, address.Country);

			address.Parse(FULL_ADDRESS_NO_SECONDARY_UNIT);

			Assert.AreEqual(STREET, address.DeliveryAddress);
			Assert.AreEqual(string.Empty, address.SecondaryUnit);
			Assert.AreEqual(CITY, address.City);
			Assert.AreEqual(STATE, address.Province);
			Assert.AreEqual(ZIP, address.PostalCode);
			Assert.AreEqual(COUNTRY, address.Country);

			// This string ends at the postal code, yet Country is still expected to read USA here
			// and after FULL_ADDRESS_SHORT.
			address.Parse(FULL_ADDRESS_NO_COUNTRY);

			Assert.AreEqual(STREET, address.DeliveryAddress);
			Assert.AreEqual(STREET2, address.SecondaryUnit);
			Assert.AreEqual(CITY, address.City);
			Assert.AreEqual(STATE, address.Province);
			Assert.AreEqual(ZIP, address.PostalCode);
			Assert.AreEqual(COUNTRY, address.Country);

			address.Parse(FULL_ADDRESS_SHORT);

			Assert.AreEqual(STREET, address.DeliveryAddress);
			Assert.AreEqual(string.Empty, address.SecondaryUnit);
			Assert.AreEqual(CITY, address.City);
			Assert.AreEqual(STATE, address.Province);
			Assert.AreEqual(ZIP, address.PostalCode);
			Assert.AreEqual(COUNTRY, address.Country);
		}

		private void Address_Changed(string aspect, object oldValue, object newValue) {
			Console.WriteLine(aspect + " changed from " + oldValue.ToString() + " to " + newValue.ToString());
		}

		#region private accessors
		private Address Empty {
			get { return i_Empty; }
			set { i_Empty = value; }
		}

		private string EventLog {
			get { return i_EventLog; }
			set { i_EventLog = value; }
		}

		private Address StdUS {
			get { return i_StdUS; }
			set { i_StdUS = value; }
		}

		private Address StdInternational {
			get { return i_StdInternational; }
			set { i_StdInternational = value; }
		}

		private Address FullInternational {
			get { return i_FullInternational; }
			set { i_FullInternational = value; }
		}
		#endregion
	}
}
