namespace Quatalia.Framework.Domain.Time
{
	/// <summary>
	/// PeriodType enumeration.
	/// </summary>
	public enum PeriodTypes
	{
		/// <summary>
		/// Each value is the number of months in the period: 1, 3 or 12.
		/// </summary>
		Month = 1,
		Quarter = 3,
		Year = 12
	};
}
