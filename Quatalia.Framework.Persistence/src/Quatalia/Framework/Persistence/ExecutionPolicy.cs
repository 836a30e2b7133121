namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// How a broker runs its commands.
	/// </summary>
	public enum ExecutionPolicy
	{
		/// <summary>Each command opens a connection of its own, closed when the command is closed.</summary>
		NewConnection,

		/// <summary>Every command runs on the connection and transaction the broker was given.</summary>
		ReusableTransaction
	}
}
