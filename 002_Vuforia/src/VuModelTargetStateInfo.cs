/*
 * Reads the states available to a model target. VuModelTargetStateList wraps a native state list
 * and turns each native state handle into a VuModelTargetStateInfo that holds only a copied name.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// A state a model target can be in, named as SetActiveStateName expects.
    /// </summary>
    internal struct VuModelTargetStateInfo
    {
        public string Name;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetStateGetName(IntPtr stateHandle, out IntPtr name);

        /// <summary>
        /// Copies the name; the native state belongs to its observer.
        /// </summary>
        internal static VuModelTargetStateInfo Create(IntPtr stateHandle)
        {
            // GetStringValue runs once here, so an existing VuModelTargetStateInfo keeps the name
            // it was given and does not read the native state again.
            return new VuModelTargetStateInfo
            {
                Name = ValueAccessUtils.GetStringValue(stateHandle, vuModelTargetStateGetName)
            };
        }
    }

    /// <summary>
    /// List of model target state handles filled by vuModelTargetObserverGetAvailableStates.
    /// </summary>
    internal class VuModelTargetStateList : VuGenericTypedList<VuModelTargetStateInfo, IntPtr>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetStateListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetStateListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetStateListGetElement(IntPtr listHandle, int element, out IntPtr stateHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetStateListDestroy(IntPtr listHandle);

        /// <summary>
        /// The base class receives the four native functions for create, size, element lookup and
        /// destroy, so every native list call goes through it.
        /// </summary>
        internal VuModelTargetStateList() : base(vuModelTargetStateListCreate, vuModelTargetStateListGetSize,
            vuModelTargetStateListGetElement, vuModelTargetStateListDestroy)
        {
        }

        /// <summary>
        /// Called for each element handle the base class fetches. The handle is only read here and
        /// is never kept.
        /// </summary>
        protected override VuModelTargetStateInfo GetElement(IntPtr nativeElement)
        {
            return VuModelTargetStateInfo.Create(nativeElement);
        }
    }
}
