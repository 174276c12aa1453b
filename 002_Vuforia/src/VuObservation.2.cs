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

        EXTENDED_TRACKED,

        NoPose = NO_POSE,
        Tracked = TRACKED,
        VU_OBSERVATION_POSE_NO_POSE = NO_POSE,
        VU_OBSERVATION_POSE_LIMITED = LIMITED,
        VU_OBSERVATION_POSE_TRACKED = TRACKED,
        VU_OBSERVATION_POSE_EXTENDED_TRACKED = EXTENDED_TRACKED,

        UNKNOWN = NO_POSE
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

        Anchor = ANCHOR,
        AnchorType = ANCHOR,
        AreaTarget = AREA_TARGET,
        CloudImageTarget = CLOUD_IMAGE_TARGET,
        CylinderTarget = CYLINDER_TARGET,
        DevicePose = DEVICE_POSE,
        ImageTarget = IMAGE_TARGET,
        ModelTarget = MODEL_TARGET,
        MultiTarget = MULTI_TARGET,
        VuMark = VUMARK,
        VU_OBSERVATION_TYPE_ANCHOR = ANCHOR,
        VU_OBSERVATION_TYPE_AREA_TARGET = AREA_TARGET,
        VU_OBSERVATION_TYPE_CYLINDER_TARGET = CYLINDER_TARGET,
        VU_OBSERVATION_TYPE_DEVICE_POSE = DEVICE_POSE,
        VU_OBSERVATION_TYPE_IMAGE_TARGET = IMAGE_TARGET,
        VU_OBSERVATION_TYPE_MARK = VUMARK,
        VU_OBSERVATION_TYPE_MODEL_TARGET = MODEL_TARGET,
        VU_OBSERVATION_TYPE_MULTI_TARGET = MULTI_TARGET,

        MARKER_GROUP = 12,
        VIRTUAL_BUTTON = 13,
        VU_OBSERVATION_TYPE_MARKER_GROUP = MARKER_GROUP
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

        AnchorObserver = ANCHOR,
        VU_OBSERVER_TYPE_ANCHOR = ANCHOR,
        VU_OBSERVER_TYPE_AREA_TARGET = AREA_TARGET,
        VU_OBSERVER_TYPE_DEVICE_POSE = DEVICE_POSE,
        VU_OBSERVER_TYPE_MODEL_TARGET = MODEL_TARGET,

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
