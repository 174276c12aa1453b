/*
 * Immutable snapshot of one validation result, handed to OnValidationInfoUpdateReceived
 * subscribers; the constructor only stores its arguments.
 */
using Vuforia.Utility;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// The default value has ValidationStatus 0, which matches no named ValidationStatus member,
    /// and a null Vertices.
    /// </summary>
    public readonly struct ValidationInfo
    {
        public ValidationStatus ValidationStatus { get; }

        public string Label { get; }

        public float Confidence { get; }

        public Vector3 RecommendedViewerDirection { get; }

        public float RecommendedViewerAngle { get; }
        
        public float RecommendedViewerDistance { get; }

        public long ValidationTimestamp { get; }

        /// <summary>
        /// The array is stored by reference, so later changes to the array passed in show through
        /// this property.
        /// </summary>
        public Vector2[] Vertices { get; }

        public ValidationInfo(ValidationStatus validationStatus, string label, float confidence,
            Vector3 recommendedViewerDirection,
            float recommendedViewerAngle, float recommendedViewerDistance, long validationTimestamp,
            Vector2[] vertices)
        {
            ValidationStatus = validationStatus;
            Label = label;
            Confidence = confidence;
            RecommendedViewerDirection = recommendedViewerDirection;
            RecommendedViewerAngle = recommendedViewerAngle;
            RecommendedViewerDistance = recommendedViewerDistance;
            ValidationTimestamp = validationTimestamp;
            Vertices = vertices;
        }
    }
}
