namespace Quatalia.Framework.Domain.Exceptions
{
	/// <summary>
	/// An enumeration whose values designate the deviation from
	/// expected behavior of the application.
	/// </summary>
	/// <remarks>
	/// This enumeration can be used by exception handlers and other components which
	/// deal with exceptional conditions to determine the appropriate course of action,
	/// which depends on the severity of the exception condition.
	/// 
	/// "Ignore" indicates that the exception condition is benign and does not necessarily 
	/// indicate an error condition, so the application may continue.  However, Ignore 
	/// exceptions can be further addressed in Finally clauses or elsewhere. 
	/// 
	/// "Low" indicates that the exception is of minor concern, and the application may continue execution.
	/// 
	/// "Medium" indicates that the exception is of slightly more significant concern than Low exceptions,
	/// and the application may continue execution; however, alternative code paths may be executed as 
	/// a result of the Medium severity.
	/// 
	/// "High" indicates that the exception condition is serious, and that it would not be prudent for
	/// the application to continue execution without corrective action steps taking place, which can sometimes
	/// entail alternative code paths.  Application code can still be allowed to execute, but it should not
	/// do so without resolution being reached first.
	/// 
	/// "Catastrophic" indicates that the exception condition was so severe an situation which should be avoided
	/// at all costs that the code must terminate immediately.  For example, this severity level can be used on
	/// security exceptions.
	/// </remarks>
	public enum Severity
	{
		// The names the other parts use lie around the five. Unknown to Critical stay contiguous,
		// because the exception logging configuration reads its handlers by looping over that range.
		Unknown = -6,
		Undefined = -5,
		Debug = -4,
		Info = -3,
		Information = -2,
		Informational = -1,
		/// <summary>
		/// The values rise with severity, so handlers can compare them numerically. For example,
		/// severity &gt;= High means corrective action is needed before execution continues.
		/// </summary>
		Ignore = 0,
		Low = 1,
		// No severity given: the default, Low.
		None = Low,
		Medium = 2,
		High = 3,
		Catastrophic = 4,
		Warning,
		Error,
		Major,
		Severe,
		Alert,
		Fatal,
		Unrecoverable,
		Critical,
		ERROR,
		SkipEventLogEntry
	}
}
