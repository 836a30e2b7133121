/*
 * Tests UnvalidatedEMailAddress, which stores whatever text it is given and exposes Host and
 * MailBox parts alongside it. Construction, the Text setter and Parse all keep the input verbatim,
 * including text with no '@'. Validate decides separately whether the text is usable: it accepts a
 * plain address and rejects an empty one. Equality ignores letter case but fails against objects
 * of another type.
 */
using System;
using NUnit.Framework;
using Quatalia.Framework.Domain;
using Quatalia.Framework.Persistence;

namespace Quatalia.Framework.Domain.Parties {

	[TestFixture]
	public class UnvalidatedEMailAddressTests {

		[SetUp]
		public void SetUpUnvalidatedEMailAddressTests() {
		}

		[TearDown]
		public void TearDownUnvalidatedEMailAddressTests() {
		}

		[Test]
		public void TestConstructor() {
			// Inputs range from empty text and text with no '@' to two '@' signs and a symbol-only
			// local part. The helper's checks must hold whether or not each one validates.
			TestAddressUsing("");
			TestAddressUsing("abc");
			TestAddressUsing("abc@def.com");
			TestAddressUsing("abc@def@ghi.com");
			TestAddressUsing("1abc@def.com");
			TestAddressUsing("{}()*&^%$#@!@abc.com");
		}

		[Test]
		public void TestText() {
			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress();
			address.Text = "1abc@def.com";
			Assert.AreEqual("1abc@def.com", address.Text);
			Assert.AreEqual("1abc@def.com", address.AsString());
		}

		[Test]
		public void TestEquality() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");
			// The same address in different letter case must compare equal.
			UnvalidatedEMailAddress addressTest = new UnvalidatedEMailAddress("NoSpam@NoSpam.COM");

			Assert.AreEqual(address, address);
			Assert.AreEqual(addressTest, addressTest);
			Assert.AreEqual(address, addressTest);
			Assert.AreNotSame(address, addressTest);
		}

		[Test]
		public void TestEqualityWithForeignObjects() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");
			String eMailAddressString = "NoSpam@NoSpam.COM";

			Assert.AreNotEqual(address, eMailAddressString);
			Assert.AreNotSame(address, eMailAddressString);
		}

		[Test]
		public void TestEqualityWithNullContactPoints() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");
			UnvalidatedEMailAddress nullAddress = null;

			Assert.AreNotEqual(address, nullAddress);
			Assert.AreNotSame(address, nullAddress);
		}

		[Test]
		public void TestValidation() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");
			Assert.IsTrue(address.Validate());

			// Emptying Text must turn Validate from true to false, so validation reads the current
			// text rather than a result fixed at construction.
			address.Text = String.Empty;
			Assert.IsFalse(address.Validate());
		}

		[Test]
		public void TestParsing() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");

			address.Parse("john.doe@company.com");
			Assert.AreEqual("john.doe@company.com", address.Text);
		}

		[Test]
		public void TestParsingInvalidAddress() {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress("nospam@nospam.com");

			// Parse does not reject text without an '@'; it stores it as is, replacing the earlier
			// address.
			address.Parse("company.com");
			Assert.AreEqual("company.com", address.Text);
		}

		/// <summary>
		/// Host and MailBox must never be null. When Validate fails, both must be empty strings;
		/// when it passes, only non-null is required.
		/// </summary>
		private void TestAddressUsing(string text) {

			UnvalidatedEMailAddress address = new UnvalidatedEMailAddress(text);
			Assert.AreEqual(text, address.AsString());
			Assert.AreEqual(text, address.Text);

			Assert.IsNotNull(address.Host);
			Assert.IsNotNull(address.MailBox);

			if (address.Validate()) {
				Assert.AreNotEqual(null, address.Host);
				Assert.AreNotEqual(null, address.MailBox);
			}
			else {
				Assert.AreEqual(string.Empty, address.Host);
				Assert.AreEqual(string.Empty, address.MailBox);
			}
		}
	}
}
