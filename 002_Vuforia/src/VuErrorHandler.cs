/*
 * Engine runtime errors start at 1536, and the native callback delegate uses Cdecl and receives
 * clientData as a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    enum VuEngineError
    {
        INVALID_LICENSE = 1536,

        CAMERA_DEVICE_LOST,

        PLATFORM_FUSION_PROVIDER_INFO_INVALIDATED
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void VuErrorHandlerNative(VuEngineError errorCode, IntPtr clientData);
}
