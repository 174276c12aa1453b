namespace Vuforia
{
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
}
