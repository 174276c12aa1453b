/*
 * Checks target creation through the observer factory against one device database path shared with
 * TrackingPipelineTests. Each test starts a scene through TrackingPipelineTests.StartScene and
 * creates targets by database name, file, texture or raw pixel buffer. It then runs a frame before
 * reading names, types, sizes and status. Failed creations are expected to throw an
 * ObserverNotCreatedException typed by that call's error enum and to leave no GameObject behind. A
 * database in the streaming assets folder is expanded into one behaviour per target, in database
 * order.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Jobs 5, 6, 7 and 10: image, cylinder and multi targets created through the public
    /// ObserverFactory or set up in the scene, and every target of a device database loaded at
    /// runtime.
    /// </summary>
    public class DataSetTargetTests
    {
        static readonly string sDatabase = TrackingPipelineTests.sDatabase;

        [Fact]
        public void ImageTargetsComeFromADatabaseAFileATextureAndAPixelBuffer()
        {
            TrackingPipelineTests.StartScene(false);
            var factory = VuforiaBehaviour.Instance.ObserverFactory;
            var texture = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            // 8 by 2 pixels at 4 bytes each for RGBA32 gives 64 bytes, all zero.
            var pixels = new byte[8 * 2 * 4];
            var buffer = Marshal.AllocHGlobal(pixels.Length);
            ImageTargetBehaviour fromBuffer;
            try
            {
                Marshal.Copy(pixels, 0, buffer, pixels.Length);
                fromBuffer = factory.CreateImageTarget(buffer, 8, 2, TextureFormat.RGBA32, 0.8f, "Strip");
            }
            finally
            {
                // The buffer is freed before the frame runs, so the target built from it is
                // expected to keep working without it.
                Marshal.FreeHGlobal(buffer);
            }

            // Only the database target is PREDEFINED and takes its size from the database, (0.4,
            // 0.3). The other three are INSTANT: the given width is used and the height follows
            // the image's aspect. The 4x2 texture at 0.4 gives (0.4, 0.2), the 8x2 buffer at 0.8
            // gives (0.8, 0.2), and the file image at 0.2 gives (0.2, 0.1).
            var targets = new[]
            {
                factory.CreateImageTarget(sDatabase, "Poster"),
                factory.CreateImageTarget(Path.Combine(AppContext.BaseDirectory, "Data", "Poster.png"), 0.2f, "Photo"),
                factory.CreateImageTarget(texture, 0.4f, "Painting"),
                fromBuffer
            };
            Player.RunFrame();

            Assert.Equal(new[] { "Poster", "Photo", "Painting", "Strip" }, targets.Select(t => t.gameObject.name));
            Assert.Equal(new[] { "Poster", "Photo", "Painting", "Strip" }, targets.Select(t => t.TargetName));
            Assert.Equal(new[] { ImageTargetType.PREDEFINED, ImageTargetType.INSTANT, ImageTargetType.INSTANT, ImageTargetType.INSTANT },
                targets.Select(t => t.ImageTargetType));
            Assert.Equal(new[] { new Vector2(0.4f, 0.3f), new Vector2(0.2f, 0.1f), new Vector2(0.4f, 0.2f), new Vector2(0.8f, 0.2f) },
                targets.Select(t => t.GetSize()));
            Assert.Equal(sDatabase, targets[0].DataSetPath);
            Assert.All(targets, t => Assert.True(t.Observer.Activated));
            // Asks for up to four simultaneously tracked images, one for each target created here.
            Assert.True(VuforiaBehaviour.Instance.SetMaximumSimultaneousTrackedImages(4));
        }

        [Fact]
        public void TargetsThatCannotBeCreatedThrow()
        {
            TrackingPipelineTests.StartScene(false);
            var factory = VuforiaBehaviour.Instance.ObserverFactory;

            // Each failing call names its own error enum in the exception type; the message for a
            // target absent from the database contains TARGET_NOT_FOUND.
            var missing = Assert.Throws<ObserverNotCreatedException<VuImageTargetCreationError>>(
                () => factory.CreateImageTarget(sDatabase, "Missing"));
            Assert.Contains("TARGET_NOT_FOUND", missing.Message);
            // The database path passed to the file-based overload is not an image, so that
            // creation fails.
            Assert.Throws<ObserverNotCreatedException<VuImageTargetFileCreationError>>(
                () => factory.CreateImageTarget(sDatabase, 0.2f, "NotAnImage"));
            Assert.Throws<ObserverNotCreatedException<VuCylinderTargetCreationError>>(
                () => factory.CreateCylinderTarget("NoSuchDatabase.txt", "Mug"));
            // "Poster" is an image target in the database, so requesting it as a multi target
            // fails.
            Assert.Throws<ObserverNotCreatedException<VuMultiTargetCreationError>>(
                () => factory.CreateMultiTarget(sDatabase, "Poster"));
            // A failed creation leaves no GameObject named after the target.
            Assert.Null(GameObject.Find("Missing"));
        }

        [Fact]
        public void CylinderTargetTakesItsDimensionsFromTheDatabase()
        {
            TrackingPipelineTests.StartScene(false);

            var cylinder = VuforiaBehaviour.Instance.ObserverFactory.CreateCylinderTarget(sDatabase, "Mug");
            Player.RunFrame();

            Assert.Equal("Mug", cylinder.gameObject.name);
            // The dimensions come from the database rather than from arguments, and before any
            // detection the status is NotObserved.
            Assert.Equal((0.1f, 0.08f, 0.06f), (cylinder.SideLength, cylinder.TopDiameter, cylinder.BottomDiameter));
            Assert.Equal(TargetStatus.NotObserved, cylinder.TargetStatus);
        }

        [Fact]
        public void MultiTargetPlacedInTheSceneIsBuiltOnStartAndTracked()
        {
            MultiTargetBehaviour multi = null;
            // The target is placed 2 units ahead while the scene loads, so it is built on Start;
            // after one frame it is expected to be tracked and still at its placed position.
            TrackingPipelineTests.StartScene(true,
                () => multi = TrackingPipelineTests.PlaceTarget<MultiTargetBehaviour>("Box", new Vector3(0f, 0f, 2f), Quaternion.identity));
            Player.RunFrame();

            Assert.Equal(new Vector3(0.2f, 0.1f, 0.05f), multi.GetSize());
            Assert.Equal(Status.TRACKED, multi.TargetStatus.Status);
            Assert.Equal(new Vector3(0f, 0f, 2f), multi.transform.position);
            // Resizing a database multi target is refused, so its size stays as the database gives
            // it.
            Assert.False(multi.SetSize(Vector3.one));
        }

        [Fact]
        public void EveryTargetOfADatabaseInStreamingAssetsBecomesABehaviour()
        {
            TrackingPipelineTests.StartScene(false);
            // Pointing streaming assets at the database's folder lets the bare name "Tracking.txt"
            // resolve there.
            Player.StreamingAssetsPath = Path.GetDirectoryName(sDatabase);

            var behaviours = VuforiaBehaviour.Instance.ObserverFactory.CreateBehavioursFromDatabase("Tracking.txt").ToList();
            Player.RunFrame();

            // One behaviour per target kind, each named after its target, in the order the
            // database lists them.
            Assert.Equal(new[] { "ImageTargetBehaviour Poster", "CylinderTargetBehaviour Mug", "MultiTargetBehaviour Box",
                    "ModelTargetBehaviour Engine", "VuMarkBehaviour Tag", "AreaTargetBehaviour Room" },
                behaviours.Select(b => b.GetType().Name + " " + b.name));
            // DataSetPath keeps the name as it was passed, not the resolved path.
            Assert.All(behaviours, b => Assert.Equal("Tracking.txt", ((DataSetTrackableBehaviour)b).DataSetPath));
            Assert.Equal(new Vector3(0.2f, 0.1f, 0.05f), ((MultiTargetBehaviour)behaviours[2]).GetSize());
        }
    }
}
