/*
 * Lists area target capture generation errors, with NONE as 0. Values 8 and 9 name data that must
 * be generated first, and 10 to 12 cover the alignment database and alignment target.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCaptureGenerationError
    {
        NONE = 0,
        INTERNAL = 1,
        ENGINE_NOT_RUNNING = 2,
        INVALID_STATUS = 3,
        INSUFFICIENT_DATA = 4,
        MISSING_AUTHENTICATION = 5,
        INVALID_OUTPUT_DIRECTORY = 6,
        INVALID_TARGET_NAME = 7,
        AUTHORING_FILES_GENERATION_REQUIRED = 8,
        DATABASE_GENERATION_REQUIRED = 9,
        ALIGNMENT_DATABASE_LOAD_ERROR = 10,
        INVALID_ALIGNMENT_TARGET_NAME = 11,
        ALIGNMENT_TARGET_NOT_FOUND = 12
    }
}
