/*
 * Serializable model that pairs a user name with a token; both setters turn null into an empty
 * string, and both constructors go through the setters, so neither getter returns null.
 */
using System;

namespace Quatalia.Framework.Domain.Security
{
	/// <summary>
	/// Summary description for Credentials.
	/// </summary>
	[Serializable]
	public class Credentials : Model 
	{
        #region Constructors

        public Credentials():this(string.Empty,string.Empty) {}

        public Credentials(string userName,string token)
        {
            UserName = userName;
            Token    = token;
        }
        #endregion

        #region Properties

		private string i_UserName;
		public string UserName
		{
			get{return i_UserName;}
			set
			{
				i_UserName = value;
				if(value == null)
				{
					i_UserName = string.Empty;
				}
			}
		}

		private string i_Token;
		public string Token
		{
			get{return i_Token;}
			set
			{
				i_Token = value;
				if(value == null)
				{
					i_Token = string.Empty;
				}
			}
		}
		#endregion
	}
}
