using System;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Domain.Text.Exceptions
{
	/// <summary>
	/// Raised when a template tag's name is not found in the context it is replaced from.
	/// </summary>
	[Serializable]
	public class ContextIsMissingException : EnterpriseException
	{
		#region Constants
		public const string DEFAULT_EXCEPTION = "The context holds no value named {0}.";
		private const string CONTEXT_NAME = "Name";
		#endregion

		#region Constructors
		/// <param name="name">The name of the tag that was not found.</param>
		public ContextIsMissingException(string name) : base(string.Format(DEFAULT_EXCEPTION, name), Severity.Low)
		{
			AddContextItem(CONTEXT_NAME, name);
		}
		#endregion
	}
}
