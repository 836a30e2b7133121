namespace Quatalia.Framework.Domain.Parties
{
	/// <summary>
	/// Interface of a ContactPoint in a Party.
	/// </summary>
	public interface IContactPoint
	{
		/// <summary>
		/// Returns true when the parsed value is well formed.
		/// </summary>
		bool Validate();

		void Parse(string value);

		string AsString();

		bool Equals( IContactPoint contactPoint );
	}
}
