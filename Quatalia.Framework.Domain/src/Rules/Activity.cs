using System;
namespace Quatalia.Framework.Domain.Rules
{
	/// <summary>
	/// Summary description for Activity.
	/// </summary>
	[Serializable]
	public class Activity
	{
		#region Constructors and Initialization
		/// <summary>
		/// Holds no state. Equals is not overridden, so two instances are equal only by reference.
		/// </summary>
		public Activity() : base()
		{
			
		}
		#endregion
	}
}
