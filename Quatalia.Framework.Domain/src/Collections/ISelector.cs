namespace Quatalia.Framework.Domain.Collections
{
	/// <summary>
	/// A callback mechanism interface.  Implement this interface to
	/// create a stateful callback handler.  For a stateless
	/// callback handler, simply use the Selector delegate.
	/// </summary>
	public interface ISelector
	{
		/// <summary>
		/// Returns true when obj should be selected.
		/// </summary>
		bool MatchesCriteria(object obj);
	}

	/// <summary>
	/// A callback mechanism delegate signature definition
	/// </summary>
	public delegate bool Selector( object element );
}
