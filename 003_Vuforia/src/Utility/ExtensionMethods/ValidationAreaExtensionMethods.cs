namespace Vuforia.Utility.ExtensionMethods
{
    using System.Linq;
    using UnityEngine;
    using Vuforia.Internal.Utility.ExtensionMethods;

    internal static class ValidationAreaExtensionMethods
    {
        /// <summary>
        /// The public form of a validation result. ValidationStatus shares the native values, so
        /// the status is cast as it is.
        /// </summary>
        public static ValidationInfo ToValidationInfo(this VuValidationAreaObservationValidationInfo info)
        {
            return new ValidationInfo(
                (ValidationStatus)info.validationStatus,
                info.label,
                info.confidence,
                info.recommendedViewerDirection.ToVector3(),
                info.recommendedViewerAngle,
                info.recommendedViewerDistance,
                info.validationTimestamp,
                info.vertices?.Select(vertex => vertex.ToVector2()).ToArray() ?? new Vector2[0]);
        }
    }
}
