namespace Quatalia.Framework.Domain.Cryptography
{
	#region References
	using System;
	using System.IO;
	using System.Security.Cryptography;
	#endregion

	/// <summary>
	/// Helpers for generating DES keys and encrypting or decrypting strings with them.
	/// </summary>
	[System.SerializableAttribute()]
	public class DesStringEncryption
	{
		#region Release 2 Methods

		/// <summary>
		/// Generate a DES key as a base64 string.
		/// </summary>
		/// <returns>string</returns>
		public static string GenerateDesKey()
		{
			// DES keys are 8 bytes, so the result is 12 base64 characters.
			DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
			desCrypto.GenerateKey();
			return Convert.ToBase64String( desCrypto.Key );
		}

		/// <summary>
		/// Generate a DES initial vector as a base64 string.
		/// </summary>
		/// <returns>string</returns>
		public static string GenerateDesIV()
		{
			DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
			desCrypto.GenerateIV();
			return Convert.ToBase64String( desCrypto.IV );
		}

		/// <summary>
		/// Generate a unified DES key string that can be segmented at the data 
		/// layer. 
		/// </summary>
		/// <returns>string</returns>
		public static string GenerateUnifiedDesKey()
		{
			// initialize our DES key container
			DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
			// generate key 
			desCrypto.GenerateKey();
			// generate IV
			desCrypto.GenerateIV();

			// return the result of unification
			return CreateUnifiedDesKey( desCrypto.Key, desCrypto.IV );
		}

		/// <summary>
		/// Get a Unified DES Key from specifed binary inputs.
		/// </summary>
		/// <param name="key64"></param>
		/// <param name="keyIV"></param>
		/// <returns>string</returns>
		public static string CreateUnifiedDesKey( Byte[] key64, Byte[] keyIV )
		{
			// initialize a stream for temporary key storage
			MemoryStream msDesKey = new MemoryStream();

			// write 8 bytes of key64 data
			msDesKey.Write( key64, 0, 8 );

			// write 8 bytes of keyIV data
			msDesKey.Write( keyIV, 0, 8 );

			// temporary string container
			string strDesKey16;
			// convert the binary data to base64 data.
			strDesKey16 = Convert.ToBase64String( msDesKey.GetBuffer(), 0, (int)msDesKey.Length );

			// return the result
			return strDesKey16;
		}

		/// <summary>
		/// Method for encrypting a string.
		/// </summary>
		/// <param name="key64"> key value</param>
		/// <param name="keyIV"> IV value</param>
		/// <param name="value"> value to be encrypted</param>
		/// <returns>string</returns>
		public static string DesEncryptString( string value, string key64, string keyIV )
		{
			// Both strings must be base64 of the 8-byte key and IV.
			return DesEncryptString( value, Convert.FromBase64String( key64 ), Convert.FromBase64String( keyIV ) );
		}

		/// <summary>
		/// Method for encrypting a string.  This method assumes unified keys. 
		/// </summary>
		/// <param name="value"> value </param>
		/// <param name="unifiedKey"> unified key </param>
		/// <returns> encrypted string </returns>
		public static string DesEncryptString( string value, string unifiedKey )
		{
			// split unified key
			Byte[] key64 = new Byte[8];
			Byte[] keyIV = new Byte[8];

			Byte[] unified = Convert.FromBase64String( unifiedKey );
			// The unified key must decode to exactly 16 bytes, laid out as CreateUnifiedDesKey
			// writes it: 8 key bytes, then 8 IV bytes. That is 24 base64 characters.
			if( unified.Length != 16 ) throw new Exception( "Invalid Unified DES Key.  Must be 16 bytes" );

			// Bytes 0-7 become the key and bytes 8-15 the IV.
			Buffer.BlockCopy( unified, 0, key64, 0, 8 );
			Buffer.BlockCopy( unified, 8, keyIV, 0, 8 );

			// encrypt string
			return DesEncryptString( value, key64, keyIV );
		}

		/// <summary>
		/// This is the overload of the method that actually does the work.
		/// It has been made public so it can be used in Hash Password scenarios.
		/// </summary>
		/// <param name="key64"> key </param>
		/// <param name="keyIV"> Initial Vector </param>
		/// <param name="value"> value to encrypt</param>
		/// <returns>string</returns>
		public static string DesEncryptString( string value, Byte[] key64, Byte[] keyIV )
		{
			string returnValue = string.Empty;
			// An empty value returns an empty string and never reaches DES. A null value throws on
			// Length.
			if( value.Length == 0 )
			{
				return ( returnValue );
			}

			DESCryptoServiceProvider sp;
			MemoryStream ms;
			sp = new DESCryptoServiceProvider();

			ms = new MemoryStream();
			CryptoStream cs = new CryptoStream( ms, sp.CreateEncryptor( key64, keyIV ), CryptoStreamMode.Write );
			// StreamWriter(Stream) writes UTF-8. The round trip depends on DesDecryptString's
			// StreamReader also reading UTF-8.
			System.IO.StreamWriter sw = new StreamWriter( cs );
			sw.Write( value );
			// Order matters. Flush pushes the buffered characters into the crypto stream, and only
			// then does FlushFinalBlock encrypt the last padded block. Reading `ms` earlier would
			// drop trailing bytes.
			sw.Flush();
			cs.FlushFinalBlock();
			// GetBuffer returns the whole internal array, which can be longer than the data.
			// Length limits the encoded bytes to what was written.
			returnValue = Convert.ToBase64String( ms.GetBuffer(), 0, (int)ms.Length );
			return ( returnValue );
		}

		/// <summary>
		/// Method for decrypting a string.
		/// </summary>
		/// <param name="value"> value </param>
		/// <param name="key64"> key </param>
		/// <param name="keyIV"> IV value</param>
		/// <returns>string</returns>
		public static string DesDecryptString( string value, string key64, string keyIV )
		{
			return DesDecryptString( value, Convert.FromBase64String( key64 ), Convert.FromBase64String( keyIV ) );
		}

		/// <summary>
		/// Method for decrypting a string.  This method assumes unified keys. 
		/// </summary>
		/// <param name="value"> value </param>
		/// <param name="unifiedKey"> unified key </param>
		/// <returns>string</returns>
		public static string DesDecryptString( string value, string unifiedKey )
		{
			Byte[] key64 = new Byte[8];
			Byte[] keyIV = new Byte[8];

			Byte[] unified = Convert.FromBase64String( unifiedKey );
			if( unified.Length != 16 ) throw new Exception( "Invalid Unified DES Key.  Must be 16 bytes" );

			Buffer.BlockCopy( unified, 0, key64, 0, 8 );
			Buffer.BlockCopy( unified, 8, keyIV, 0, 8 );
			return DesDecryptString( value, key64, keyIV );
		}

		/// <summary>
		/// The overload of the DesDecryptString method that actually does the work.
		/// </summary>
		/// <param name="value"> value </param>
		/// <param name="key64"> key </param>
		/// <param name="keyIV"> Initial Vector </param>
		/// <returns>string</returns>
		public static string DesDecryptString( string value, Byte[] key64, Byte[] keyIV )
		{
			string returnValue = string.Empty;
			if( value.Length == 0 )
			{
				return ( returnValue );
			}

			DESCryptoServiceProvider sp;

			sp = new DESCryptoServiceProvider();
			// The value must be the base64 text DesEncryptString produced. Other text throws
			// FormatException, and decrypting with the wrong key or IV can throw
			// CryptographicException.
			Byte[] b1 = Convert.FromBase64String( value );
			MemoryStream ms = new MemoryStream( b1 );
			CryptoStream cs = new CryptoStream( ms, sp.CreateDecryptor( key64, keyIV ), CryptoStreamMode.Read );
			System.IO.StreamReader sr = new StreamReader( cs );
			returnValue = sr.ReadToEnd();
			return ( returnValue );
		}

		#endregion
	}
}
