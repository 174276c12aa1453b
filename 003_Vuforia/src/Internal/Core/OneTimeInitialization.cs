/*
 * Runs Vuforia start-up once before the first scene loads. If Vuforia is active and the developer
 * agreement is accepted, it resets the shared static instances, hooks scene loading so each loaded
 * scene gets Vuforia attached to its main camera, and starts the application unless delayed
 * initialization is set. The sHasApplicationStarted flag blocks a second run, and the engine's
 * quit callback clears the flag and removes both handlers so the next play session can run it
 * again.
 */
using UnityEngine.SceneManagement;
using Vuforia.ARFoundation;
using Vuforia.Internal.Utility;
using UnityEngine;

namespace Vuforia.Internal.Core
{
    static class OneTimeInitialization
    {
        static bool sHasApplicationStarted;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            // On this path nothing is subscribed and the flag stays false.
            if (!PlayModeEditorUtility.Instance.IsVuforiaActiveAndEULAAccepted())
            {
                if (PlayModeEditorUtility.Instance.IsVuforiaEnabledInPlayerSettings())
                {
                    // User enabled Vuforia in the player settings prior to accepting the Vuforia Developer Agreement.
                    Log.Error("The Vuforia Developer Agreement needs to be accepted before using Vuforia in an application.");
                }

                return;
            }

            // Prevents a second run from adding duplicate handlers while the flag is still set.
            if (sHasApplicationStarted)
            {
                return;
            }

            StaticInstances.Clear();

            sHasApplicationStarted = true;
            SceneManager.sceneLoaded += OnSceneLoaded;
            CoreDependencies.Instance.Engine.OnApplicationQuit += OnApplicationQuit;

            if (!VuforiaConfiguration.Instance.Vuforia.DelayedInitialization && !CoreDependencies.Instance.Engine.IsInitialized)
            {
                // Initializes right away unless delayed initialization is configured
                VuforiaApplication.Instance.Initialize();
            }
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            VuforiaRuntimeUtilities.AttachVuforiaToMainCamera(scene, mode);
        }

        static void OnApplicationQuit()
        {
            // Clearing the flag along with both handlers lets Initialize run fully again next
            // session.
            sHasApplicationStarted = false;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            CoreDependencies.Instance.Engine.OnApplicationQuit -= OnApplicationQuit;
        }
    }
}
