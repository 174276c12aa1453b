using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Vuforia.Internal.Simulator;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Access to the Unity editor from play mode. The default is the utility of a player, which
    /// has no editor.
    /// </summary>
    internal static class PlayModeEditorUtility
    {
        static IPlayModeEditorUtility sInstance;

        public static IPlayModeEditorUtility Instance => sInstance ?? (sInstance = new NullPlayModeEditorUtility());
    }

    /// <summary>
    /// The answers of a player with no editor. The Developer Agreement is accepted only in Unity's
    /// editor, so it is never accepted here, and nothing in a player records an acceptance.
    /// Editor preferences live in memory for the session, as a player has no editor preferences
    /// to read.
    /// </summary>
    internal class NullPlayModeEditorUtility : IPlayModeEditorUtility
    {
        readonly Dictionary<string, object> mEditorPrefs = new Dictionary<string, object>();
        readonly DateTime mStartTime = Process.GetCurrentProcess().StartTime;

        Action mEditorUpdate;
        Action mSceneViewUpdate;
        Action<bool> mEnteringPlayModeStatusChanged;

        /// <summary>
        /// A player has no editor pause, so nothing raises this event.
        /// </summary>
        public event Action<bool> EditorPauseStateChanged;

        #region DEVELOPER_AGREEMENT

        public bool IsVuforiaActiveAndEULAAccepted()
        {
            return false;
        }

        /// <summary>
        /// A player runs these scripts only when it was built with the SDK turned on.
        /// </summary>
        public bool IsVuforiaEnabledInPlayerSettings()
        {
            return true;
        }

        #endregion // DEVELOPER_AGREEMENT

        #region EDITOR_PREFERENCES

        public bool IsEditorPrefSet(string uniqueName)
        {
            return mEditorPrefs.ContainsKey(uniqueName);
        }

        public int GetEditorPrefsInt(string uniqueName)
        {
            return GetEditorPref(uniqueName, 0);
        }

        public float GetEditorPrefsFloat(string uniqueName)
        {
            return GetEditorPref(uniqueName, 0f);
        }

        public string GetEditorPrefsString(string uniqueName)
        {
            return GetEditorPref(uniqueName, string.Empty);
        }

        public KeyCode GetEditorPrefAsKeyCode(string uniqueName)
        {
            return GetEditorPref(uniqueName, KeyCode.None);
        }

        public void SetEditorPrefsFloat(string uniqueName, float value)
        {
            mEditorPrefs[uniqueName] = value;
        }

        public void SetEditorPrefsString(string uniqueName, string value)
        {
            mEditorPrefs[uniqueName] = value;
        }

        public void SetEditorPrefAsKeyCode(string uniqueName, KeyCode keyCode)
        {
            mEditorPrefs[uniqueName] = keyCode;
        }

        /// <summary>
        /// An unset preference, or one set with another type, reads as the default, as in the
        /// editor.
        /// </summary>
        T GetEditorPref<T>(string uniqueName, T defaultValue)
        {
            return mEditorPrefs.TryGetValue(uniqueName, out var value) && value is T typedValue
                ? typedValue
                : defaultValue;
        }

        #endregion // EDITOR_PREFERENCES

        #region EDITOR_WINDOWS_AND_ASSETS

        /// <summary>
        /// A player shows no editor dialog; the message goes to the log.
        /// </summary>
        public void DisplayDialog(string title, string message, string ok)
        {
            Log.Warning("{0}: {1}", title, message);
        }

        public void ShowMessageInFocusedEditorWindow(string error)
        {
            Log.Error(error);
        }

        public void RestartPlayMode()
        {
            Log.Warning("Play mode can only be restarted in the Unity editor.");
        }

        public void CopyAndPasteComponentToTarget(Component component, GameObject gameObject)
        {
            Log.Warning("Components can only be copied to {0} in the Unity editor.", gameObject.name);
        }

        /// <summary>
        /// A player has no webcam profiles of the editor.
        /// </summary>
        public WebCamProfile.ProfileCollection LoadAndParseWebcamProfiles()
        {
            return null;
        }

        /// <summary>
        /// A player has no emulator database.
        /// </summary>
        public string GetEmulatorDatabasePath()
        {
            return string.Empty;
        }

        /// <summary>
        /// A player has no asset database to load a prefab from.
        /// </summary>
        public GameObject LoadPrefab(string path)
        {
            return null;
        }

        /// <summary>
        /// A player has no scene view.
        /// </summary>
        public Camera GetCurrentSceneCamera()
        {
            return null;
        }

        /// <summary>
        /// A player cannot edit the project's tags and layers.
        /// </summary>
        public LayerAccessError InsertNewLayerAt(int index, string layerName)
        {
            return LayerAccessError.CANNOT_ACCESS_TAG_MANAGER;
        }

        #endregion // EDITOR_WINDOWS_AND_ASSETS

        #region EDITOR_LOOP

        /// <summary>
        /// A player is always playing.
        /// </summary>
        public bool IsInPlaymode()
        {
            return Application.isPlaying;
        }

        /// <summary>
        /// The seconds since the player process started.
        /// </summary>
        public double GetTimeSinceEditorStartUp()
        {
            return (DateTime.Now - mStartTime).TotalSeconds;
        }

        /// <summary>
        /// Registrations are kept, but a player has no editor loop, scene view or play mode change
        /// to call them from.
        /// </summary>
        public void RegisterEditorUpdate(Action action)
        {
            mEditorUpdate += action;
        }

        public void UnregisterEditorUpdate(Action action)
        {
            mEditorUpdate -= action;
        }

        public void RegisterSceneViewUpdate(Action action)
        {
            mSceneViewUpdate += action;
        }

        public void UnregisterSceneViewUpdate(Action action)
        {
            mSceneViewUpdate -= action;
        }

        public void RegisterEnteringPlayModeStatusChanged(Action<bool> action)
        {
            mEnteringPlayModeStatusChanged += action;
        }

        public void UnregisterEnteringPlayModeStatusChanged(Action<bool> action)
        {
            mEnteringPlayModeStatusChanged -= action;
        }

        #endregion // EDITOR_LOOP
    }
}
