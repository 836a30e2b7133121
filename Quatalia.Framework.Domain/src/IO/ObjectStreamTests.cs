/*
 * Exercises ObjectStream against one file under the current directory. Write tests create the file
 * with FileMode.Create; read tests first call the matching write test, then reopen the file with
 * FileMode.Open and read the objects back in the order they were written. Setup builds a fresh
 * three-node TestModel graph and deletes the file, and teardown deletes it again, so no test sees
 * another's output. The tests expect Write to return the stream for chaining, and Read to throw
 * SerializationException when no object is left.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

using NUnit.Framework;

namespace Quatalia.Framework.Domain.IO
{
	/// <summary>
	/// Tests for the ObjectStream class.
	/// </summary>
	[TestFixture]
	public class ObjectStreamTests
	{
		#region Constants
		private const string TEST_NAME = "Test Name";
		private const string TEST_PARENT_NAME = "Test Parent Name";
		private const string TEST_CHILD_NAME = "Test Child Name";
		private const string TEST_STRING_OBJECT = "Test String";
		private const long TEST_LONG_OBJECT = 12455;
		#endregion

		#region Fields
		/// <summary>
		/// Rebuilt in each SetUp, so changes a test makes to the model do not carry over to the
		/// next test.
		/// </summary>
		private TestModel i_DefaultModel;
		#endregion

		#region Initialization and Cleanup
		[SetUp]
		public void SetUpObjectStreamTests()
		{
			DefaultModel = ModelWith( TEST_NAME, TEST_PARENT_NAME, TEST_CHILD_NAME );
			DeleteTestFile( DefaultPath );
		}
		[TearDown]
		public void TearDownObjectStreamTests()
		{
			DeleteTestFile( DefaultPath );
		}
		#endregion

		#region Tests
		[Test]
		public void TestWriteSingleObject()
		{
			ObjectStream stream = new ObjectStream( DefaultPath, FileMode.Create );
			stream.Write( DefaultModel );
			stream.Close();

			ValidateFileExists( DefaultPath );
		}

		[Test]
		public void TestReadSingleObject()
		{
			// Reuses the write test to produce the file, so a failure in writing also makes this
			// test fail.
			TestWriteSingleObject();

			ObjectStream stream = new ObjectStream( DefaultPath, FileMode.Open );
			TestModel model = stream.Read() as TestModel;
			stream.Close();

			Assert.AreEqual( TEST_NAME, model.Name );
			Assert.IsNotNull( model.Child );
			Assert.AreEqual( TEST_CHILD_NAME, model.Child.Name );
			Assert.IsNotNull( model.Parent );
			Assert.AreEqual( TEST_PARENT_NAME, model.Parent.Name );
		}

		[Test]
		public void TestWriteMultipleObjects()
		{
			ObjectStream stream = new ObjectStream( DefaultPath, FileMode.Create );
			// Chaining works because each Write returns the stream, and this order is the order in
			// which Read must take the objects back.
			stream.Write( DefaultModel ).Write( TEST_STRING_OBJECT ).Write( TEST_LONG_OBJECT ).Close();
		}

		[Test]
		public void TestReadMultipleObjects()
		{
			TestWriteMultipleObjects();

			ObjectStream stream = new ObjectStream( DefaultPath, FileMode.Open );
			TestModel model = stream.Read() as TestModel;
			string stringObject = stream.Read() as string;
			// The long was boxed when written, so an unboxing cast is needed here; it throws if
			// the object read is null or of another type.
			long longObject = (long)stream.Read();
			stream.Close();

			Assert.AreEqual( TEST_NAME, model.Name );
			Assert.IsNotNull( model.Child );
			Assert.AreEqual( TEST_CHILD_NAME, model.Child.Name );
			Assert.IsNotNull( model.Parent );
			Assert.AreEqual( TEST_PARENT_NAME, model.Parent.Name );

			Assert.AreEqual( TEST_STRING_OBJECT, stringObject );
			Assert.AreEqual( TEST_LONG_OBJECT, longObject );
		}

		[Test]
		[ExpectedException( typeof( SerializationException ) )]
		public void TestReadPastEOF()
		{
			ObjectStream stream = null;
			try
			{
				TestWriteSingleObject();

				stream = new ObjectStream( DefaultPath, FileMode.Open );
				TestModel model = stream.Read() as TestModel;
				// Only one object was written, so this second Read is the call expected to throw
				// SerializationException.
				model = stream.Read() as TestModel;
			}
			finally
			{
				stream.Close();
			}
		}
		#endregion

		#region Helper methods
		private TestModel ModelWith( string name, string parentName, string childName )
		{
			TestModel parent = new TestModel( parentName );
			TestModel child = new TestModel( childName );
			TestModel model = new TestModel( name );
			model.Child = child;
			model.Parent = parent;

			return model;
		}

		private void ValidateFileExists( string fileName )
		{
			FileInfo fileInfo = new FileInfo( fileName );
			Assert.IsTrue( fileInfo.Exists );
			Assert.IsTrue( fileInfo.Length > 0 );
		}

		private void DeleteTestFile( string fileName )
		{
			// Any failure to delete is swallowed, so setup and teardown never fail because of the
			// file.
			try
			{
				FileInfo fileInfo = new FileInfo( fileName );
				fileInfo.Delete();
			}
			catch( Exception )
			{ }
		}
		#endregion

		#region Properties
		private string DefaultPath
		{
			// A fixed file name under the working directory, joined with a backslash separator.
			get{ return Environment.CurrentDirectory + @"\ObjectStream.NUnit.Tests.000"; }
		}

		private TestModel DefaultModel
		{
			get{ return this.i_DefaultModel; }
			set{ this.i_DefaultModel = value; }
		}
		#endregion
	}
}
