namespace Vuforia
{
    /// <summary>
    /// Starts at 1. EXTENDED_TRACKED is 4.
    /// </summary>
    enum VuObservationPoseStatus
    {
        NO_POSE = 1,

        LIMITED,

        TRACKED,

        EXTENDED_TRACKED
    }

    /// <summary>
    /// There are gaps in the values. 5 is skipped before MODEL_TARGET, and 12 and 13 are skipped
    /// before VALIDATION_AREA, so BARCODE is 16; MARKER_GROUP (12) and VIRTUAL_BUTTON (13) are
    /// declared last.
    /// </summary>
    enum VuObservationType
    {
        IMAGE_TARGET = 1,

        CYLINDER_TARGET,

        MULTI_TARGET,

        VUMARK,

        MODEL_TARGET = 6,

        AREA_TARGET,

        DEVICE_POSE,

        ANCHOR,

        CLOUD_IMAGE_TARGET,

        ILLUMINATION,

        VALIDATION_AREA = 14,

        MESH,

        BARCODE,

        MARKER_GROUP = 12,
        VIRTUAL_BUTTON = 13
    }

    /// <summary>
    /// The values mirror VuObservationType one for one, which lets an observer type map directly to
    /// an observation type.
    /// </summary>
    enum VuObserverType
    {
        IMAGE_TARGET = 1,

        CYLINDER_TARGET,

        MULTI_TARGET,

        VUMARK,

        MODEL_TARGET = 6,

        AREA_TARGET,

        DEVICE_POSE,

        ANCHOR,

        CLOUD_IMAGE_TARGET,

        ILLUMINATION,

        VALIDATION_AREA = 14,

        MESH,

        BARCODE,


        VIRTUAL_BUTTON = 13
    }

    /// <summary>
    /// Check poseStatus before using pose. With NO_POSE, the matrix has no meaningful value.
    /// </summary>
    struct VuPoseInfo
    {
        public VuObservationPoseStatus poseStatus;
        public VuMatrix44F pose;
    }
}
