/*
 * Validation outcomes; the values 1, 3 and 4 leave zero unnamed.
 */
namespace Vuforia
{
    public enum ValidationStatus
    {
        NORMAL = 1,
        NOT_VISIBLE = 3,
        UNDECIDABLE = 4
    }
}
