namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Provides a callback delegate for starting
	/// a visit event.
	/// </summary>
	public delegate void VisitStartedDelegate();
}
