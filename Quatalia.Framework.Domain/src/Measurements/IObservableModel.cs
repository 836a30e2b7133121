/*
 * Contract for an object that holds observations: it adds and removes them, finds one by
 * phenomenon or by phenomenon name, and lists both the observations and the phenomena.
 */
using System.Collections;

using Quatalia.Framework.Domain.Measurements;

namespace Quatalia.Framework.Domain.Measurements
{
	/// <summary>
	/// Interface for objects which are observable.
	/// </summary>
	public interface IObservableModel
	{
		AbstractObservation AddObservation(AbstractObservation observation);
		AbstractObservation RemoveObservation(AbstractObservation observation);
		AbstractObservation ObservationFor(Phenomenon phenomenon);
		AbstractObservation ObservationFor(string phenomenonName);
		
		ArrayList Observations { get; }
		ArrayList Phenomena { get; }
	}
}
