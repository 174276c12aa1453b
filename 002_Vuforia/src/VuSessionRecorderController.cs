/*
 * Wraps the engine's session recorder controller and its native handle. Create asks the engine for
 * the controller handle and throws if it cannot get one. The other members forward to native calls
 * on that handle. CreateRecording and GetRecordings wrap native recording handles in VuRecording
 * objects. GetRecordings reads the handles through a short-lived VuRecordingList, which is
 * disposed before the method returns, while the recordings it lists stay with the controller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Creates session recordings and reports which data can be recorded.
    /// </summary>
    internal class VuSessionRecorderController : VuController, IVuSessionRecorderController
    {
#region public_methods
        /// <summary>
        /// Each of these four properties queries the native controller again on every access
        /// through ValueAccessUtils.GetEnumValue; nothing is cached here.
        /// </summary>
        public VuRecordingDataFlags DefaultDataFlags =>
            ValueAccessUtils.GetEnumValue<VuRecordingDataFlags>(mNativeHandle, vuSessionRecorderControllerGetDefaultRecordingDataFlags);

        public VuRecordingDataFlags SupportedDataFlags =>
            ValueAccessUtils.GetEnumValue<VuRecordingDataFlags>(mNativeHandle, vuSessionRecorderControllerGetSupportedRecordingDataFlags);

        public VuRecordingFrameRate DefaultFrameRate =>
            ValueAccessUtils.GetEnumValue<VuRecordingFrameRate>(mNativeHandle, vuSessionRecorderControllerGetDefaultFrameRate);

        public VuRecordingImageScale DefaultImageScale =>
            ValueAccessUtils.GetEnumValue<VuRecordingImageScale>(mNativeHandle, vuSessionRecorderControllerGetDefaultImageScale);

        /// <summary>
        /// On success the out error is overwritten with NONE and the new handle is wrapped. On
        /// failure the method returns null and error keeps whatever code the native call wrote, so
        /// callers must check for null before reading it.
        /// </summary>
        public IVuRecording CreateRecording(VuRecordingConfig config, out VuRecordingCreationError error)
        {
            if (vuSessionRecorderControllerCreateRecording(mNativeHandle, config, out var recordingHandle, out error) == VuResult.SUCCESS)
            {
                error = VuRecordingCreationError.NONE;
                return new VuRecording(recordingHandle);
            }

            return null;
        }

        /// <summary>
        /// Wraps every recording the controller holds; each call builds new wrappers.
        /// </summary>
        public IList<IVuRecording> GetRecordings()
        {
            // The using block disposes the temporary handle list once the wrappers are built; each
            // VuRecording keeps only its own handle.
            using (var list = new VuRecordingList())
            {
                // Only a FAILED result throws; the list is then disposed by the using block as the
                // exception leaves it.
                if (vuSessionRecorderControllerGetRecordings(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve recordings");

                var recordings = new List<IVuRecording>();
                // Size is read once before the loop; with zero recordings the loop is skipped and
                // an empty list is returned.
                int size = list.Size;
                for (int i = 0; i < size; ++i)
                {
                    // Each handle from the list gets a fresh wrapper, so wrappers from two calls
                    // are distinct objects.
                    recordings.Add(new VuRecording(list[i]));
                }

                return recordings;
            }
        }

        public bool DestroyRecordings(bool deleteData)
        {
            // The managed flag is converted to VuBool for the call, and the native result comes
            // back as a bool through ConversionUtils.ToBool.
            return ConversionUtils.ToBool(vuSessionRecorderControllerDestroyRecordings(mNativeHandle, ConversionUtils.ToVuBool(deleteData)));
        }

        public bool CleanRecordedData()
        {
            // Reports the native result as a bool; no managed state changes here.
            return ConversionUtils.ToBool(vuSessionRecorderControllerCleanRecordedData(mNativeHandle));
        }

        internal static VuSessionRecorderController Create(VuEngine engine)
        {
            // Any result other than SUCCESS throws, so a controller object always starts with a
            // handle the engine returned.
            if (vuEngineGetSessionRecorderController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve session recorder controller");

            return new VuSessionRecorderController(engine, nativeHandle);
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private VuSessionRecorderController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetSessionRecorderController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerGetDefaultRecordingDataFlags(IntPtr controllerHandle, out VuRecordingDataFlags dataFlags);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerGetSupportedRecordingDataFlags(IntPtr controllerHandle, out VuRecordingDataFlags dataFlags);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerGetDefaultFrameRate(IntPtr controllerHandle, out VuRecordingFrameRate frameRate);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerGetDefaultImageScale(IntPtr controllerHandle, out VuRecordingImageScale imageScale);

        /// <summary>
        /// The config class has the native layout and goes in as a const pointer.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerCreateRecording(IntPtr controllerHandle, [In] VuRecordingConfig config, out IntPtr recordingHandle, out VuRecordingCreationError error);

        /// <summary>
        /// The caller creates the list and passes its handle; the native call fills it.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerGetRecordings(IntPtr controllerHandle, IntPtr recordingListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerDestroyRecordings(IntPtr controllerHandle, VuBool deleteData);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuSessionRecorderControllerCleanRecordedData(IntPtr controllerHandle);
#endregion // PInvoke
    }

    /// <summary>
    /// List of recording handles; the recordings belong to the controller.
    /// </summary>
    internal class VuRecordingList : VuGenericList<IntPtr>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingListGetElement(IntPtr listHandle, int element, out IntPtr recordingHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingListDestroy(IntPtr listHandle);

        /// <summary>
        /// Entry points go to the base in the order create, get size, get element, destroy;
        /// elements are raw recording handles.
        /// </summary>
        internal VuRecordingList() : base(vuRecordingListCreate, vuRecordingListGetSize, vuRecordingListGetElement, vuRecordingListDestroy)
        {
        }
    }
}
