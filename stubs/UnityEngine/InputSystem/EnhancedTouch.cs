// Stand-in for Unity: the Input System package's EnhancedTouch API and ReadOnlyArray.
using System;

namespace UnityEngine.InputSystem.EnhancedTouch
{
    /// <summary>
    /// Turns the touch API of Touch on and off.
    /// </summary>
    public static class EnhancedTouchSupport
    {
        /// <summary>
        /// Whether Touch reports touches.
        /// </summary>
        public static bool enabled { get; private set; }

        public static void Enable()
        {
            enabled = true;
        }

        public static void Disable()
        {
            enabled = false;
        }
    }

    /// <summary>
    /// One finger on the touchscreen.
    /// </summary>
    public struct Touch
    {
        /// <summary>
        /// The host's part: a touch at screenPosition, a tap or not.
        /// </summary>
        public Touch(Vector2 screenPosition, bool isTap)
        {
            this.screenPosition = screenPosition;
            this.isTap = isTap;
        }

        /// <summary>
        /// The touches of Touchscreen.current; empty while EnhancedTouchSupport is disabled or
        /// there is no touchscreen.
        /// </summary>
        public static Utilities.ReadOnlyArray<Touch> activeTouches
        {
            get
            {
                Touchscreen screen = Touchscreen.current;
                return new Utilities.ReadOnlyArray<Touch>(
                    EnhancedTouchSupport.enabled && screen != null && screen.touches != null ? screen.touches : new Touch[0]);
            }
        }

        /// <summary>
        /// The position in pixels.
        /// </summary>
        public Vector2 screenPosition { get; }

        /// <summary>
        /// Whether the touch is a short tap.
        /// </summary>
        public bool isTap { get; }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// A read-only view of an array.
    /// </summary>
    public struct ReadOnlyArray<TValue>
    {
        readonly TValue[] mArray;

        public ReadOnlyArray(TValue[] array)
        {
            mArray = array ?? new TValue[0];
        }

        public int Count => mArray == null ? 0 : mArray.Length;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                return mArray[index];
            }
        }
    }
}
