using System;

namespace Quatalia.Framework.Domain.Rules
{
	/// <summary>An action used by rules.</summary>
	[Serializable]
	public class Action
	{
		/// <summary>
		/// Parameterless constructor, kept for serialization.
		/// </summary>
		public Action()
		{
		}
	}
}
