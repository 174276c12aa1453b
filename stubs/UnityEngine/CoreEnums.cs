// Stand-in for Unity: the enums of the object model, the player and the legacy input.
using System;

namespace UnityEngine
{
    /// <summary>
    /// How an object is shown and saved; the values only matter in the editor or when saving.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        /// <summary>Not saved in the editor or a build, and not unloaded as unused.</summary>
        DontSave = 52,
        /// <summary>DontSave, hidden in the hierarchy and not editable.</summary>
        HideAndDontSave = 61
    }

    /// <summary>
    /// The keys the legacy input can report as held.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304
    }

    /// <summary>
    /// The primitives GameObject.CreatePrimitive builds.
    /// </summary>
    public enum PrimitiveType
    {
        Cube = 3,
        Quad = 5
    }

    /// <summary>
    /// When a RuntimeInitializeOnLoadMethod runs: before or after the first scene is loaded.
    /// </summary>
    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1
    }

    /// <summary>
    /// The platform the player runs on; the host chooses it.
    /// </summary>
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    /// <summary>
    /// The phase of a legacy touch.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>
    /// What Application.RequestUserAuthorization asks for.
    /// </summary>
    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }
}
