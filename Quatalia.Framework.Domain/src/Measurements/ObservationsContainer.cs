using System;
using System.Collections;


namespace Quatalia.Framework.Domain.Measurements
{
    /// <summary>
    /// The Container for Observation instances.
    /// </summary>
    [Serializable]
    public class ObservationsContainer : IObservableModel
    {
        #region Constants and Enumerations

        /// <summary>
        /// Constant to indicate that a phenomenon name was not found.
        /// </summary>
        private const string PHENOMENON_NAME_ERROR = "Phenomenon Name not found";

        #endregion Constants and Enumerations

        #region Fields
        /// <summary>
        /// Both tables are keyed by phenomenon Oid, so the container holds at most one observation
        /// per phenomenon. Adding another observation for the same Oid replaces the first without
        /// error, because the indexer is used rather than Hashtable.Add.
        /// </summary>
        private Hashtable i_Observations;
        /// <summary>
        /// Holds the phenomenon instance from the most recent AddObservation for each Oid.
        /// </summary>
        private Hashtable i_Phenomena;
        #endregion Fields

        #region Public Methods
        /// <summary>
        /// Adds an observation to the Container.  This will also add the
        /// new observation's phenomenon to the Container, if the 
        /// Container does not already contain the phenomenon.
        /// </summary>
        /// <param name="observation">The new observation to add.</param>
        /// <returns>the observation that was added.</returns>
        public AbstractObservation AddObservation(AbstractObservation observation)
        {
            // add the phenomenon to the container.
            primPhenomena[observation.Phenomenon.Oid] = observation.Phenomenon;

            // add the observation to the container.
            primObservations[observation.Phenomenon.Oid] = observation;

            // The same instance that was passed in is returned.
            return observation;
        }

        /// <summary>
        /// Get the observation for the specified phenomenon.  If there is no
        /// observation for the phenomenon, a null is returned.
        /// </summary>
        /// <param name="phenomenon">The requested phenomenon.</param>
        /// <returns>The observation for that phenomenon.</returns>
        /// <remarks>
        /// The phenomenon instance passed in is used to 
        /// look up the observation that contains a phenomenon with the same oid.  These are
        /// not the same instance.  The phenomenon passed in is not retained.  The returned observation
        /// is the instance in the Container.  Note that it has the Phenomenon instance
        /// that is in the Container.
        /// </remarks>
        public AbstractObservation ObservationFor(Phenomenon phenomenon)
        {
            // Matches on Oid only, so any phenomenon instance with that Oid finds the entry. An
            // unknown Oid gives null.
            return (AbstractObservation)primObservations[phenomenon.Oid];
        }

        /// <summary>
        /// Get the observastion for the phenomenon with the passed-in name.  If
        /// a phenomenon with that name is not in the Container, a null is returned.
        /// </summary>
        /// <param name="phenomenonName">The name of the requested phenomenon.</param>
        /// <returns>The observation for the phenomenon with the specified name.</returns>
        /// <remarks>
        /// Note that this does a collection search, which is expensive.
        /// Use the ObserationFor(Phenomenon) if you already have the phenomenon.  Note
        /// that this also does not return the phenomenon instance in the container with the
        /// looked-up observation since the clients already has the name.
        /// </remarks>
        public AbstractObservation ObservationFor(string phenomenonName)
        {
            // Linear scan over all phenomena. If two phenomena share a name, the first one reached
            // in hashtable order wins, and that order is not defined.
            Phenomenon phenomenon = PhenomenonFor(phenomenonName);

            if (phenomenon != null)
            {
                return ObservationFor(phenomenon);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Remove an observation for the previously added collection.
        /// The phenomenon for that observation is also remove from the
        /// Container.
        /// </summary>
        /// <param name="observation">The observation to remove.</param>
        /// <returns>The observaton that was removed.</returns>
        public AbstractObservation RemoveObservation(AbstractObservation observation)
        {
            // remove the observation from the container.
            Phenomenon phenomenon = observation.Phenomenon;

            // remove the observations and phenomenon from their collections.
            if (primObservations.Contains(phenomenon.Oid))
            {
                // The phenomenon is dropped only when an observation exists for its Oid, so both
                // tables stay in step.
                if (primPhenomena.Contains(phenomenon.Oid))
                {
                    primPhenomena.Remove(phenomenon.Oid);
                }

                primObservations.Remove(phenomenon.Oid);
            }

            // The argument is returned even when nothing matched, so the result does not show
            // whether anything was removed.
            return observation;
        }
        #endregion Public Methods
        #region Properties

        public System.Collections.ArrayList Phenomena
        {
            // A new list each call, so callers may change it without touching the container. The
            // order is hashtable order, not insertion order.
            get { return new System.Collections.ArrayList(primPhenomena.Values); }
        }

        public System.Collections.ArrayList Observations
        {
            get { return new System.Collections.ArrayList(primObservations.Values); }
        }
        #endregion Properties
        #region Private/Protected Methods
        /// <summary>
        /// Loop thru the phenomenon collection, looking for a
        /// phenomenon with the specified name.
        /// </summary>
        /// <param name="phenomenonName">The name of the phenomenon to get.</param>
        /// <returns>The phenomenon with the requested name.</returns>
        private Phenomenon PhenomenonFor(string phenomenonName)
        {
            foreach (Phenomenon phenomenon in primPhenomena.Values)
            {
                // String == compares ordinally and is case-sensitive.
                if (phenomenon.Name == phenomenonName)
                {
                    return phenomenon;
                }
            }

            return null;
        }

        private Hashtable primPhenomena
        {
            get
            {
                return i_Phenomena;
            }
            set
            {
                i_Phenomena = value;
            }
        }

        private Hashtable primObservations
        {
            get
            {
                return i_Observations;
            }

            set
            {
                i_Observations = value;
            }
        }
        #endregion Properties

        #region Constructors and Destructors
        public ObservationsContainer()
        {
            // The only place the tables are created.
            primPhenomena = new Hashtable();
            primObservations = new Hashtable();
        }

        #endregion
    }
}
