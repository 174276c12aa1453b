/*
 * Tests push camera frames into the engine through a hosted webcam or a fake AR Foundation
 * session. They read the frames back as camera images, video background textures, light estimates
 * and poses. Webcam tests use PushAndRun, which delivers a 2x2 image and runs two frames. The AR
 * Foundation tests install an ARFoundationSession as the static ARFoundationFacade.Instance before
 * the engine is built, and clear it in finally so no other test sees it. In each test the engine
 * is created by CreateDependencies and initialised only after Player.Start has built the main
 * scene with an AR camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.ARFoundation;
using Vuforia.Internal.Observers;
using Xunit;
using Pose = UnityEngine.Pose;

namespace Vuforia.Tests
{
    /// <summary>
    /// Camera frames reach the engine through the Unity driver and come back from it: in webcam
    /// play mode as the camera's images, intrinsics, video background and light estimate (jobs 15,
    /// 22, 23, 24); in an AR Foundation scene as the camera image, the device pose and the poses of
    /// anchors (job 27).
    /// </summary>
    public class CameraFrameTests
    {
        /// <summary>
        /// Near-white and near-black are used so the two light estimates differ by a large factor.
        /// </summary>
        static readonly Color32 sRed = new Color32(255, 0, 0, 255), sBlue = new Color32(0, 0, 255, 255);
        static readonly Color32 sWhite = new Color32(250, 250, 250, 255), sBlack = new Color32(10, 10, 10, 255);

        [Fact]
        public void WebcamImagesComeBackAsCameraImagesBackgroundAndLight()
        {
            var log = BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            Player.AddWebCamDevice("Desk Cam");
            // Dependencies are created before the scene starts, and Init is called after it,
            // matching the order in the other camera tests.
            var engine = BehindTheChecks.CreateDependencies();
            Player.Start("Main", PlayModeTests.BuildARCamera);
            engine.Init();
            // The camera is queried only after a first frame has passed through the engine.
            PushAndRun(sBlack, sBlack);
            var camera = VuforiaBehaviour.Instance.CameraDevice;
            Assert.True(camera.RegisterImageFormat(PixelFormat.RGB888));

            // Rows from the bottom up, as Unity's: the top row is blue, the bottom row red.
            PushAndRun(sRed, sBlue);
            var rgba = camera.GetCameraImage(PixelFormat.RGBA8888);
            // The RGBA result begins with the two blue pixels, so the image comes back top row
            // first, the reverse of the pushed order. The RGB888 image holds the same pixels
            // without alpha: 12 bytes.
            Assert.Equal(new byte[] { 0, 0, 255, 255, 0, 0, 255, 255, 255, 0, 0, 255, 255, 0, 0, 255 }, rgba.Pixels);
            Assert.Equal(new byte[] { 0, 0, 255, 0, 0, 255, 255, 0, 0, 255, 0, 0 }, camera.GetCameraImage(PixelFormat.RGB888).Pixels);
            Assert.Equal(new Vector2(2f, 2f), camera.GetCameraIntrinsics().Size);
            Assert.True(camera.FieldOfViewRads.y > 0f);

            // Single fails if the VideoBackground child is missing or appears more than once.
            var background = VuforiaBehaviour.Instance.transform.Cast<Transform>().Single(child => child.name == "VideoBackground");
            Assert.True(background.GetComponent<MeshRenderer>().enabled);
            var texture = (Texture2D)background.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex");
            // The background texture holds the same bytes as the RGBA camera image.
            Assert.Equal(rgba.Pixels, texture.GetRawTextureData());

            // The light data object is fetched once and read again after each frame.
            var light = VuforiaBehaviour.Instance.World.IlluminationData;
            PushAndRun(sWhite, sWhite);
            float brightIntensity = light.AmbientIntensity.Value;
            PushAndRun(sBlack, sBlack);
            // AmbientIntensity is nullable, so if it were null the lifted comparison would be
            // false and the test would fail.
            Assert.True(light.AmbientIntensity < brightIntensity / 10f);
            Assert.DoesNotContain(log, line => line.Contains("Exception"));
        }

        [Fact]
        public void ARFoundationImagePoseAndAnchorsReachTheEngine()
        {
            BehindTheChecks.StartPlayer();
            Player.Platform = RuntimePlatform.Android;
            var facade = new ARFoundationSession();
            // The facade is set before the engine is created, so the engine finds the fake
            // session.
            ARFoundationFacade.Instance = facade;
            try
            {
                var engine = BehindTheChecks.CreateDependencies();
                Player.Start("Main", PlayModeTests.BuildARCamera);
                engine.Init();
                Player.RunFrame();
                Assert.True(VuforiaApplication.Instance.IsRunning);

                // A 4x2 image, its luma rising along each row, with one chroma pair per 2x2 block.
                var device = new GameObject("AR Foundation camera").transform;
                device.position = new Vector3(0.5f, 1.2f, -1f);
                device.rotation = Quaternion.AngleAxis(40f, Vector3.up);
                // The image is 4x2: eight luma bytes, and two bytes each for U and V, one per 2x2
                // block.
                facade.Post(device, new byte[] { 10, 20, 30, 40, 50, 60, 70, 80 }, new byte[] { 100, 110 }, new byte[] { 150, 160 });
                Player.RunFrame();
                var image = VuforiaBehaviour.Instance.CameraDevice.GetCameraImage(PixelFormat.NV21);
                // NV21 follows the Y plane with interleaved chroma, V before U: 150, 100, 160,
                // 110.
                Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60, 70, 80, 150, 100, 160, 110 }, image.Pixels);
                Assert.Equal(Status.TRACKED, VuforiaBehaviour.Instance.DevicePoseBehaviour.TargetStatus.Status);
                var devicePose = engine.DeviceObserver.GetComponent<IPoseCalculatorComponent>().Pose.Value;
                Assert.True(Vector3.Distance(device.position, devicePose.Position) < 1e-4f);
                Assert.True(device.rotation == devicePose.Rotation);

                // Creating the anchor places exactly one anchor in the session, at the requested
                // position.
                var anchor = VuforiaBehaviour.Instance.ObserverFactory.CreateAnchorBehaviour("Table", new Vector3(1f, 0f, 2f), Quaternion.identity);
                var placed = facade.Anchors.Single();
                Assert.True(Vector3.Distance(new Vector3(1f, 0f, 2f), placed.Value.position) < 1e-4f);
                // The session moves its anchor and reports the change. After one frame the
                // engine's anchor must follow to the new position.
                placed.Value.position = new Vector3(1f, 0.1f, 2.5f);
                facade.ReportAnchor(placed.Key);
                Player.RunFrame();
                Assert.Equal(Status.TRACKED, anchor.TargetStatus.Status);
                Assert.True(Vector3.Distance(new Vector3(1f, 0.1f, 2.5f), anchor.transform.position) < 1e-4f);
            }
            finally
            {
                ARFoundationFacade.Instance = null;
            }
        }

        [Fact]
        public void PaddedNV21ImageFillsTheVideoBackgroundPlanes()
        {
            BehindTheChecks.StartPlayer();
            Player.Platform = RuntimePlatform.Android;
            ARFoundationFacade.Instance = new ARFoundationSession();
            // The buffer is 24 bytes: 8 bytes of Y, 8 bytes of padding, 4 bytes of VU and 4 more
            // bytes of padding.
            var buffer = new byte[] { 10, 20, 30, 40, 50, 60, 70, 80, 0, 0, 0, 0, 0, 0, 0, 0, 150, 100, 160, 110, 0, 0, 0, 0 };
            // The buffer is pinned so its address stays valid while the engine reads from it. The
            // handle is freed in finally.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var engine = BehindTheChecks.CreateDependencies();
                Player.Start("Main", PlayModeTests.BuildARCamera);
                engine.Init();
                Player.RunFrame();
                // A script starts the video background of the session's 4x2 NV21 camera.
                VuforiaBehaviour.Instance.VideoBackground.StartVideoBackgroundRendering();

                // The 4x2 image in a buffer 4 rows high: two rows of padding after the Y plane.
                var image = new Image(new ImageDescription(4, 2, 4, 4, 4, PixelFormat.NV21, buffer.Length), handle.AddrOfPinnedObject());
                // The textures are updated directly with the hand-built image, bypassing the
                // camera path.
                engine.VideoBackgroundRenderer.UpdateVideoBackgroundTextures(new List<Image> { image });
                var material = engine.VideoBackgroundRenderer.Material;
                // The Y texture gets only the 8 luma bytes and the UV texture only the 4 chroma
                // bytes, so the padding rows are skipped.
                Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60, 70, 80 }, ((Texture2D)material.GetTexture("_MainTex")).GetRawTextureData());
                Assert.Equal(new byte[] { 150, 100, 160, 110 }, ((Texture2D)material.GetTexture("_UVTex1")).GetRawTextureData());
            }
            finally
            {
                handle.Free();
                ARFoundationFacade.Instance = null;
            }
        }

        /// <summary>
        /// The webcam delivers a 2x2 image with the given bottom and top rows, which is posted with
        /// the next frame's state.
        /// </summary>
        static void PushAndRun(Color32 bottom, Color32 top)
        {
            // The array lists the bottom row first, as Unity stores rows.
            Player.PushWebCamImage("Desk Cam", 2, 2, new[] { bottom, bottom, top, top });
            Player.RunFrame();
            Player.RunFrame();
        }

        /// <summary>
        /// The AR Foundation session of a user's project, as its facade reports it: ready at once,
        /// one NV21 camera mode, anchors kept by uuid, and the images, poses and anchor changes
        /// that the test posts.
        /// </summary>
        class ARFoundationSession : IARFoundationFacade
        {
            /// <summary>
            /// Anchors is public so a test can move an anchor the engine added and then report the
            /// move.
            /// </summary>
            public readonly Dictionary<string, Transform> Anchors = new Dictionary<string, Transform>();

            public event Action<ARFoundationImage> ARFoundationImageEvent;
            public event Action<Transform, long> ARFoundationPoseEvent;
            public event Action<List<Tuple<string, Transform>>, List<Tuple<string, Transform>>> AnchorsChangedEvent;

            public bool IsAnchorSupported => true;
            public bool IsARFoundationScene() => true;
            public IEnumerator CheckAvailability() { yield break; }
            public void Init() { }
            public void Deinit() { }
            public IEnumerator WaitForCameraReady() { yield break; }
            public bool IsARFoundationReady() => true;
            /// <summary>
            /// The session reports VuforiaBehaviour's own transform as its camera.
            /// </summary>
            public Transform GetCameraTransform() => VuforiaBehaviour.Instance.transform;
            /// <summary>
            /// The single 4x2 NV21 mode at 30 matches the image size that Post sends.
            /// </summary>
            public List<DriverCameraMode> GetProfiles() => new List<DriverCameraMode> { new DriverCameraMode(4, 2, 30, DriverPixelFormat.NV21) };
            public bool SelectProfile(DriverCameraMode profile) => true;

            /// <summary>
            /// Each anchor becomes a new GameObject named by its GUID, holding the requested pose.
            /// </summary>
            public string AddAnchor(Pose pose)
            {
                var uuid = Guid.NewGuid().ToString();
                Anchors[uuid] = new GameObject(uuid).transform;
                Anchors[uuid].position = pose.position;
                Anchors[uuid].rotation = pose.rotation;
                return uuid;
            }

            public bool RemoveAnchor(string uuid) => Anchors.Remove(uuid);
            public void ClearAnchors() => Anchors.Clear();

            /// <summary>
            /// A hit test always fails with an empty list.
            /// </summary>
            public bool HitTest(Vector2 screenPoint, out List<Pose> hitPoses)
            {
                hitPoses = new List<Pose>();
                return false;
            }

            /// <summary>
            /// The pose event is raised before the image event, and both carry the timestamp 1000.
            /// </summary>
            public void Post(Transform device, byte[] y, byte[] u, byte[] v)
            {
                ARFoundationPoseEvent?.Invoke(device, 1000L);
                ARFoundationImageEvent?.Invoke(new ARFoundationImage(new Vector2Int(4, 2), new NativeArray<byte>(y, Allocator.Temp),
                    new NativeArray<byte>(u, Allocator.Temp), new NativeArray<byte>(v, Allocator.Temp), 4, 2, 1, 1000L,
                    Vector2.zero, Vector2.zero));
            }

            public void ReportAnchor(string uuid)
            {
                // One changed anchor is passed in the first list, with null for the second list.
                AnchorsChangedEvent?.Invoke(new List<Tuple<string, Transform>> { Tuple.Create(uuid, Anchors[uuid]) }, null);
            }
        }
    }
}
