/*
 * Checks that on a Windows Store x64 player with a holographic facade, the engine asks for the
 * headset's spatial coordinate system pointer on each frame while the pointer is zero, and stops
 * once it gets a non-zero one. The facade goes into the static UnityRuntimeCompiledFacade.Instance
 * before dependencies are created. It is cleared in finally so that other tests get the default
 * facade.
 */
using System;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.UnityRuntimeCompiled;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 28: see-through eyewear, where the engine is handed the headset's holographic coordinate
    /// system once the runtime-compiled facade has it.
    /// </summary>
    public class EyewearTests
    {
        [Fact]
        public void HolographicCoordinateSystemIsAskedForUntilReadyAndTakenOnce()
        {
            var log = BehindTheChecks.StartPlayer();
            Player.Platform = RuntimePlatform.WSAPlayerX64;
            // Ready from the third request on, so the first two requests get a zero pointer.
            var facade = new HolographicFacade(3);
            UnityRuntimeCompiledFacade.Instance = facade;
            try
            {
                var engine = BehindTheChecks.CreateDependencies();
                // The scene is loaded before engine init, so the AR camera exists when the engine
                // starts.
                Player.Start("Main", PlayModeTests.BuildARCamera);

                engine.Init();
                // Six frames is more than the three requests needed; Requests staying at 3 shows
                // nothing was requested after the pointer was taken.
                for (int frame = 0; frame < 6; frame++)
                {
                    Player.RunFrame();
                }

                Assert.True(VuforiaApplication.Instance.IsRunning);
                Assert.Equal(3, facade.Requests);
                Assert.DoesNotContain(log, line => line.Contains("Failed to set holographic coordinate system pointer"));
            }
            finally
            {
                UnityRuntimeCompiledFacade.Instance = null;
            }
        }

        /// <summary>
        /// The facade a project on a holographic headset hands in: its coordinate system is ready
        /// from the given request on; the rest is the player's default facade.
        /// </summary>
        class HolographicFacade : IUnityRuntimeCompiledFacade, IUnityXRBridge
        {
            /// <summary>
            /// Every member other than the coordinate system pointer and the two flags forwards to
            /// this default facade.
            /// </summary>
            readonly IUnityRuntimeCompiledFacade mDefault = new NullUnityRuntimeCompiledFacade();
            readonly int mReadyAtRequest;

            public int Requests { get; private set; }

            public HolographicFacade(int readyAtRequest)
            {
                mReadyAtRequest = readyAtRequest;
            }

            public IUnityRenderPipeline UnityRenderPipeline => mDefault.UnityRenderPipeline;
            /// <summary>
            /// Returns itself, so the engine's XR bridge calls reach this class.
            /// </summary>
            public IUnityXRBridge UnityXRBridge => this;
            public IUnityInputBridge UnityInputBridge => mDefault.UnityInputBridge;
            public bool IsUnityUICurrentlySelected() => mDefault.IsUnityUICurrentlySelected();

            public event Action OnTrackingOriginUpdated
            {
                add => mDefault.UnityXRBridge.OnTrackingOriginUpdated += value;
                remove => mDefault.UnityXRBridge.OnTrackingOriginUpdated -= value;
            }
            public bool IsHolographicDevice() => true;
            public bool IsOpenXREnabled() => false;
            /// <summary>
            /// The count goes up before the comparison. With mReadyAtRequest at 3, calls 1 and 2
            /// return IntPtr.Zero, and call 3 onward returns a fixed non-zero pointer.
            /// </summary>
            public IntPtr GetHoloLensSpatialCoordinateSystemPtr() => ++Requests < mReadyAtRequest ? IntPtr.Zero : new IntPtr(0x5CE0E);
            public void SetFocusPointForFrame(Vector3 position, Vector3 normal) => mDefault.UnityXRBridge.SetFocusPointForFrame(position, normal);
        }
    }
}
