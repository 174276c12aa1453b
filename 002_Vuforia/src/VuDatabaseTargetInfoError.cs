/*
 * Lists the reasons reading target info from a database can fail, numbered 0 to 3.
 */
namespace Vuforia
{
    enum VuDatabaseTargetInfoError
    {
        NONE,

        DATABASE_LOAD_ERROR,

        NO_TARGETS,

        DATABASE_XML_REQUIRED
    }
}
