using UnityEngine;

namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// Implementations report input per call. The direction vector carries magnitude as well as
    /// direction, so callers can scale movement by its length.
    /// </summary>
    interface ISimulatorInputHandler
    {
        /// <summary>
        /// Provide direction and magnitude of movement
        /// </summary>
        /// <returns>Vector (x, y, z) of the current movement</returns>
        Vector3 GetInputDirection();

        /// <summary>
        /// Provide movement of the mouse
        /// </summary>
        /// <returns>Vector2 (x, y) of the current mouse movement</returns>
        Vector2 GetMouseMovement();

        /// <summary>
        /// Provide if the left shift button of the input device is active
        /// </summary>
        /// <returns>Bool of the shift buttons state</returns>
        bool IsSprinting();
    }
}
