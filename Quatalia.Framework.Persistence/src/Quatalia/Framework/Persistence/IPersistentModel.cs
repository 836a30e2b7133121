using System;

namespace Quatalia.Framework.Persistence
{
	/// <summary>
	/// Interface to specify that a model type is a "persistent"
	/// type.  This interface is used primarily by persistence
	/// semantics to "inform" a persistent instance to enter
	/// "non-volatile" mode, which means that the instance
	/// has been faulted in.
	/// </summary>
	/// <remarks>
	/// This interface is intended to be used only by
	/// the building blocks of the persistence framework, and therefore
	/// is severely restricted to internal use only.
	/// </remarks>
	internal interface IPersistentModel
	{
		/// <summary>
		/// HasBeenSaved and HasNotBeenSaved report whether the instance has been persisted.
		/// </summary>
		bool HasBeenSaved();

		bool HasNotBeenSaved();

		/// <summary>
		/// Compares the given version bytes with the stored Version, for optimistic concurrency
		/// checks.
		/// </summary>
		bool HasVersion( byte [] version );

		/// <summary>
		/// Oid is the persistent object identifier.
		/// </summary>
		long Oid { get; set;}
		byte []	Version  { get; set; }
	}
}
