/*
 * An empty VuforiaMonoBehaviour subclass with no members of its own.
 */
namespace Vuforia
{
    public class DefaultValidationEventHandlerPlaceholder : VuforiaMonoBehaviour
    {
    }
}
