namespace Vuforia
{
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
}
