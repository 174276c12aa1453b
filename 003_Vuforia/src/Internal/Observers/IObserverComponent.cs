using System;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// A part of an observer. It is told when its observer is activated, deactivated and
    /// destroyed; a disabled component takes no part in observation handling.
    /// </summary>
    internal interface IObserverComponent
    {
        bool Enabled { get; set; }

        void OnObserverActivated();

        void OnObserverDeactivated();

        void OnObserverDestroyed();
    }

    /// <summary>
    /// Sees every observation of its observer before the world origin offset is computed.
    /// </summary>
    internal interface IObservationPreprocessComponent : IObserverComponent
    {
        void PreprocessObservation(IVuObservation observation);
    }

    /// <summary>
    /// Computes values from an observation; all processors run before any publisher.
    /// </summary>
    internal interface IObservationProcessorComponent : IObserverComponent
    {
        void ProcessObservation(IVuObservation observation);
    }

    /// <summary>
    /// Hands the values of an observation on to listeners, after all processors ran.
    /// </summary>
    internal interface IObservationPublisherComponent : IObserverComponent
    {
        void PublishObservation(IVuObservation observation);
    }

    /// <summary>
    /// Holds the Unity pose of the observer's scene object and the offset between native and Unity
    /// space given by the world center observer.
    /// </summary>
    internal interface IOffsetComponent : IObserverComponent
    {
        /// <summary>
        /// The observer the offset was computed from, or null.
        /// </summary>
        IObserver WorldCenterObserver { get; }

        /// <summary>
        /// The current pose from the provider given to Init.
        /// </summary>
        Pose UnityPose { get; }

        /// <summary>
        /// The pose sampled when Init was called.
        /// </summary>
        Pose InitialUnityPose { get; }

        Pose Offset { get; }

        void Init(Func<Pose> poseProvider);

        void SetOffset(Pose offset, IObserver worldCenterObserver);
    }

    /// <summary>
    /// Computes the Unity pose of an observation; null when there is none to publish.
    /// </summary>
    internal interface IPoseCalculatorComponent : IObservationProcessorComponent
    {
        Pose? Pose { get; }
    }

    /// <summary>
    /// Computes the target status of an observation and reports it.
    /// </summary>
    internal interface ITargetStatusComponent : IObservationProcessorComponent
    {
        TargetStatus TargetStatus { get; }

        /// <summary>
        /// The observation is null when the update comes from a deactivation.
        /// </summary>
        event Action<IObserverComponent, IVuObservation, TargetStatus> OnTargetStatusUpdated;
    }
}
