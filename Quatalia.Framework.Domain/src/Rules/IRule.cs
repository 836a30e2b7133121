namespace Quatalia.Framework.Domain.Rules
{
	/// <summary>
	/// Interface for a rule.  All rules
	/// must implement this interface.
	/// </summary>
	public interface IRule
	{
		/// <summary>
		/// Callers check CanBeAppliedTo before calling ApplyTo.
		/// </summary>
		void ApplyTo(object context);

		bool CanBeAppliedTo ( object context );

		/// <summary>
		/// True tells the caller to stop evaluating further rules.
		/// </summary>
		bool ShouldStopProcessing();
	}
}
