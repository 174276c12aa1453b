/*
 * Declares a disposable validation area observer with identity, size, a pose offset, classifier
 * training state, available labels and representative image infos.
 */
using System;
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuValidationAreaObserver : IVuObserver, IDisposable
    {
        string UniqueID { get; }
        string AreaName { get; }
        VuVector3F AreaSize { get; }
        VuMatrix44F PoseOffset { get; }
        bool IsClassifierTrained { get; }
        VuValidationAreaTrainingStatus TrainingStatus { get; }
        IList<IVuValidationAreaLabel> AvailableLabels { get; }

        /// <summary>
        /// The associated observer is set, read and removed through three methods rather than a
        /// property, and Get returns a single IVuObserver.
        /// </summary>
        bool SetAssociatedObserver(IVuObserver observer);
        IVuObserver GetAssociatedObserver();
        bool RemoveAssociatedObserver();

        IList<VuRepresentativeImageInfo> RepresentativeImageInfos { get; }
    }
}
