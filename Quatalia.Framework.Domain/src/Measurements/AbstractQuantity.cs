using System;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// Base class for all quantity measurements.  
	/// </summary>
	[Serializable]
	public class AbstractQuantity
	{
		/// <summary>
		/// Marked serializable so that derived quantities can be serialized too.
		/// </summary>
		public AbstractQuantity()
		{
			
		}
	}
}
