using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Camera settings: video mode, focus, flash, the image formats delivered with each frame and
    /// the platform camera fields.
    /// </summary>
    internal interface IVuCameraController
    {
        /// <summary>
        /// Null when the camera reports no active video mode.
        /// </summary>
        VuCameraVideoMode? GetActiveVideoMode();
        IEnumerable<VuCameraVideoMode> GetVideoModes();
        bool SetActiveVideoMode(VuCameraVideoModePreset preset);
        bool SetFocusMode(VuCameraFocusMode focusMode);
        bool SetFocusRegion(VuCameraRegionOfInterest regionOfInterest);
        bool SetFlashTorchMode(bool on);

        /// <summary>
        /// Each frame carries one image per registered format.
        /// </summary>
        IList<VuImagePixelFormat> RegisteredImageFormats { get; }
        bool RegisterImageFormat(VuImagePixelFormat format);
        bool UnregisterImageFormat(VuImagePixelFormat format);

        /// <summary>
        /// Platform camera fields, read and written by key. Each Get returns false when the key is
        /// unknown or has another type.
        /// </summary>
        IEnumerable<VuCameraField> GetCameraFields();
        bool GetFieldString(string key, out string value);
        bool SetFieldString(string key, string value);
        bool GetFieldInt64(string key, out long value);
        bool SetFieldInt64(string key, long value);
        bool GetFieldFloat(string key, out float value);
        bool SetFieldFloat(string key, float value);
        bool GetFieldBool(string key, out bool value);
        bool SetFieldBool(string key, bool value);
        bool GetFieldInt64Range(string key, out long from, out long to);
        bool SetFieldInt64Range(string key, long from, long to);
    }
}
