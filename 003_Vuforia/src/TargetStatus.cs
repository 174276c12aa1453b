namespace Vuforia
{
    /// <summary>
    /// Struct containing a Status and optional StatusInfo.
    /// </summary>
    public readonly struct TargetStatus
    {
        /// <summary>
        /// No target pose is available.
        /// </summary>
        public static TargetStatus NotObserved => new TargetStatus(Status.NO_POSE, StatusInfo.NOT_OBSERVED);

        /// <summary>
        /// The value of this status.
        /// </summary>
        public Status Status { get; }

        /// <summary>
        /// Additional information about the status.
        /// </summary>
        public StatusInfo StatusInfo { get; }

        /// <summary>
        /// Equality compares both Status and StatusInfo; two statuses with the same Status but
        /// different info are not equal.
        /// </summary>
        public TargetStatus(Status status, StatusInfo statusInfo)
        {
            Status = status;
            StatusInfo = statusInfo;
        }

        public bool Equals(TargetStatus other) =>
            Status == other.Status && StatusInfo == other.StatusInfo;

        public override bool Equals(object obj) => obj is TargetStatus status && Equals(status);

        /// <summary>
        /// Multiplying by 397 before the XOR spreads Status into higher bits so that swapped values
        /// hash differently, for example (1,2) and (2,1).
        /// </summary>
        public override int GetHashCode() => ((int)Status * 397) ^ (int)StatusInfo;
    }
}
