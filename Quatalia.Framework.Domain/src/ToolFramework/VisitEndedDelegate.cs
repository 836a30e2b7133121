using System;

namespace Quatalia.Framework.Domain.ToolFramework
{
	/// <summary>
	/// Delegate for receiving end-of-visit callbacks.
	/// </summary>
	public delegate void VisitEndedDelegate( Exception ex );
}
