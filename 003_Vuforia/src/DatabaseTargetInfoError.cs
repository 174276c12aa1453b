/*
 * Result codes for reading target info from a database, with NONE as the zero value.
 */
namespace Vuforia
{
    using Vuforia.Internal;

    public enum DatabaseTargetInfoError
    {
        NONE,
        DATABASE_LOAD_ERROR,
        NO_TARGETS,
        DATABASE_XML_REQUIRED,
    }
}
