using System;
using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Managed wrappers for the observations of a native observation list. The wrappers are built
    /// in the constructor, so the native list may be destroyed right after; the observations
    /// themselves stay valid until their state is released. Dispose returns the wrappers to the
    /// observation manager.
    /// </summary>
    internal class ObservationList<T> : IDisposable where T : IVuObservation
    {
        #region Fields

        private readonly ObservationManager mObservationManager;

        private List<T> mObservations = new List<T>();

        #endregion

        #region Properties

        /// <summary>
        /// Observations in native list order. Empty after Dispose.
        /// </summary>
        public IList<T> Observations => mObservations;

        #endregion

        #region Constructor

        /// <summary>
        /// Throws InvalidCastException if an observation in the list is not a T.
        /// </summary>
        public ObservationList(ObservationManager observationManager, VuObservationList observationList)
        {
            mObservationManager = observationManager;

            int size = observationList.Size;
            for (int i = 0; i < size; ++i)
            {
                var observation = mObservationManager.AcquireObservation(observationList[i]);
                mObservations.Add((T)(object)observation);
            }
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            foreach (var observation in mObservations)
            {
                mObservationManager.ReleaseObservation((VuObservation)(object)observation);
            }

            mObservations = new List<T>();
        }

        #endregion
    }
}
