namespace Quatalia.Framework.Domain.Text;

/// <summary>
/// A simple structure that holds a location within a string and the length of that location.
/// </summary>
[System.Serializable]
public struct TagLocation
{
	/// <summary>
	/// The start position of the location.
	/// </summary>
	public int StartPosition;
	/// <summary>
	/// The length of the location.
	/// </summary>
	public int Length;

	/// <summary>
	/// Constructor of TagLocation with required data elements.
	/// </summary>
	/// <param name="start">The start position of the location.</param>
	/// <param name="length">The length of the location.</param>
	public TagLocation(int start, int length)
	{
		// Values are stored as given, with no range checks. default(TagLocation) has start 0 and
		// length 0.
		StartPosition = start;
		Length = length;
	}
}
