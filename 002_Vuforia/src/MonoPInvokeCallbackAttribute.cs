using System;

namespace Vuforia
{
    /// <summary>
    /// Marks a static method that native code calls back through a function pointer. Ahead-of-time
    /// compiled players need the mark to emit a native entry for the method; the delegate type
    /// names the signature that native code uses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        #region Constructor

        /// <summary>
        /// The type is only recorded for the compiler of the player; nothing reads it at run time.
        /// </summary>
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }

        #endregion
    }
}
