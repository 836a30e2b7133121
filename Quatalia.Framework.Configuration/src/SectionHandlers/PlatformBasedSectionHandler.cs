using System;

namespace Quatalia.Framework.Configuration.SectionHandlers
{
	/// <summary>
	/// Summary description for PlatformBasedSectionHandler.
	/// </summary>
	[Serializable()]
	public class PlatformBasedSectionHandler : AbstractSectionHandler
	{
		/// <summary>
		/// Determine if this node is for this machine.
		/// </summary>
		/// <param name="hostname">The host name to compare.</param>
		/// <returns>True if this node should be processed.</returns>
		protected override bool ShouldProcessNode( string hostname )
		{
			// Both names are lowered with the current culture before comparing, so the match
			// ignores case; a null hostname throws here.
			return Environment.MachineName.ToLower().Equals( hostname.ToLower() );
		}
	}
}
