namespace Vuforia
{
    using Vuforia.Internal;

    public enum ObserverType
    {
        IMAGE_TARGET = 1,
        CYLINDER_TARGET,
        MULTI_TARGET,
        VUMARK,
        /// <summary>
        /// Explicit values leave gaps at 5 and 12; members after each explicit one count on from
        /// it, so MESH is 15 and BARCODE is 16.
        /// </summary>
        MODEL_TARGET = 6,
        AREA_TARGET,
        DEVICE_POSE,
        ANCHOR,
        CLOUD_IMAGE_TARGET,
        ILLUMINATION,
        VIRTUAL_BUTTON = 13,
        VALIDATION_AREA,
        MESH,
        BARCODE,
    }
}
