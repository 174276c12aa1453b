namespace Vuforia
{
    /// <summary>
    /// Value type of a camera field. Starts at 1.
    /// </summary>
    internal enum VuCameraFieldDataType
    {
        VU_CAMERA_FIELD_DATA_TYPE_STRING = 1,
        VU_CAMERA_FIELD_DATA_TYPE_INT64 = 2,
        VU_CAMERA_FIELD_DATA_TYPE_FLOAT = 3,
        VU_CAMERA_FIELD_DATA_TYPE_BOOL = 4,
        VU_CAMERA_FIELD_DATA_TYPE_INT64_RANGE = 5
    }
}
