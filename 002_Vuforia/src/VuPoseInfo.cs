namespace Vuforia
{
    /// <summary>
    /// Check poseStatus before using pose. With NO_POSE, the matrix has no meaningful value.
    /// </summary>
    struct VuPoseInfo
    {
        public VuObservationPoseStatus poseStatus;
        public VuMatrix44F pose;
    }
}
