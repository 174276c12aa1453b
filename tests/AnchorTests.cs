/*
 * Tests drive a hosted Unity player frame by frame and check how anchors are created, placed and
 * tracked. Each test starts the player with BehindTheChecks.StartPlayer. It then sets editor and
 * play mode options before the AR scene starts, so the scene is built with them in force. Anchors
 * come either from ObserverFactory.CreateAnchorBehaviour or from a placement object whose input,
 * positioner and positioning events are chained together. Results are read only after
 * Player.RunFrame has advanced the engine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 14: anchors and content placement, wired as in a scene: a click on the
    /// AnchorInputListenerBehaviour confirms the MidAirPositionerBehaviour's indicator, whose pose
    /// the ContentPositioningBehaviour anchors its stage at (in the simulator, where the device is
    /// tracked); anchors of the simulator and of webcam play mode, which are tracked at their pose;
    /// anchor names.
    /// </summary>
    public class AnchorTests
    {
        [Fact]
        public void ClickPlacesACopyOfTheStageAtTheMidAirIndicator()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            // The returned configuration is changed before StartArScene, so the scene starts with
            // the new scale factor.
            var configuration = PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            // Two scene units per metre: the indicator stands 0.5 m, so 1 unit, before the camera.
            AreaTargetTests.SetSerialized(configuration.Vuforia, "mVirtualSceneScaleFactor", 2f);
            AnchorInputListenerBehaviour input = null;
            MidAirPositionerBehaviour positioner = null;
            ContentPositioningBehaviour positioning = null;
            var placed = new List<GameObject>();
            // The callback builds the placement object as part of starting the scene, so every
            // listener is attached before the first frame runs.
            BehindTheChecks.StartArScene(() =>
            {
                var placement = new GameObject("Mid Air Positioner");
                input = placement.AddComponent<AnchorInputListenerBehaviour>();
                positioner = placement.AddComponent<MidAirPositionerBehaviour>();
                positioning = placement.AddComponent<ContentPositioningBehaviour>();
                // The stage serves only as a template: the test later asserts that the placed
                // object has the same name but is a different GameObject.
                positioning.AnchorStage = new GameObject("Stage").AddComponent<AnchorBehaviour>();
                input.OnInputReceivedEvent = new AnchorInputListenerBehaviour.InputReceivedEvent();
                // Events run in a chain: a click calls ConfirmAnchorPosition, which raises
                // OnAnchorPositionConfirmed, which calls PositionContentAtMidAirAnchor, whose
                // OnContentPlaced event adds the placed object to the list.
                input.OnInputReceivedEvent.AddListener(positioner.ConfirmAnchorPosition);
                positioner.OnAnchorPositionConfirmed = new MidAirPositionerBehaviour.AnchorPositionConfirmedEvent();
                positioner.OnAnchorPositionConfirmed.AddListener(positioning.PositionContentAtMidAirAnchor);
                positioning.OnContentPlaced = new ContentPlacedEvent();
                positioning.OnContentPlaced.AddListener(placed.Add);
            });
            // The model target is created only so that its ID can be compared with the anchor's ID
            // at the end.
            var target = VuforiaBehaviour.Instance.ObserverFactory.CreateModelTarget(ModelTargetTests.Database, "Engine");
            // One frame must run before any input, so the positioner has shown its indicator.
            Player.RunFrame();
            Assert.True(positioner.MidAirIndicator.activeSelf);

            // The button is pressed in one frame and released in the next, giving one click at
            // (100, 200). Placement is checked only after both frames.
            Player.MousePosition = new Vector3(100, 200, 0);
            Player.SetMouseButton(0, true);
            Player.RunFrame();
            Player.SetMouseButton(0, false);
            Player.RunFrame();

            // Assert.Single also fails if the one click placed content more than once.
            var anchor = Assert.Single(placed);
            Assert.Equal("Stage", anchor.name);
            Assert.NotSame(positioning.AnchorStage.gameObject, anchor);
            // The pose is taken from the indicator at once, before the engine has reported
            // anything. The next frame checks that the tracked pose still puts the anchor at the
            // same point.
            Assert.True(anchor.transform.position == new Vector3(0f, 0f, 1f));
            Player.RunFrame();
            Assert.Equal(Status.TRACKED, anchor.GetComponent<AnchorBehaviour>().TargetStatus.Status);
            Assert.True(anchor.transform.position == new Vector3(0f, 0f, 1f));
            // Anchors and observers share one id space, as the registry keys both by id.
            Assert.NotEqual(target.ID, anchor.GetComponent<AnchorBehaviour>().ID);
        }

        [Fact]
        public void SimulatorTracksAnAnchorAtItsPoseWhileTheCameraFlies()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            // StartArScene returns the AR camera's object, and its transform is used to follow the
            // simulated flight.
            var arCamera = BehindTheChecks.StartArScene().transform;
            var rotation = Quaternion.AngleAxis(30f, Vector3.up);
            var anchor = VuforiaBehaviour.Instance.ObserverFactory.CreateAnchorBehaviour("Shelf", new Vector3(1f, 0.5f, 3f), rotation);
            Player.RunFrame();
            // After two frames the anchor must be TRACKED at exactly the pose it was created with,
            // both position and rotation.
            Player.RunFrame();
            Assert.Equal(Status.TRACKED, anchor.TargetStatus.Status);
            Assert.True(anchor.transform.position == new Vector3(1f, 0.5f, 3f));
            Assert.True(anchor.transform.rotation == rotation);

            // W held for half a second: the camera flies 1 unit forward, the anchor stays.
            Player.SetKey(KeyCode.W, true);
            // A single frame of 0.5 s moves the camera 1 unit, which is 2 units per second. The
            // 1e-4 tolerance allows for float rounding in the move, while the anchor's pose is
            // still compared exactly.
            Player.RunFrame(0.5f);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 1f), arCamera.position) < 1e-4f);
            Assert.Equal(Status.TRACKED, anchor.TargetStatus.Status);
            Assert.True(anchor.transform.position == new Vector3(1f, 0.5f, 3f));
            Assert.True(anchor.transform.rotation == rotation);
        }

        [Fact]
        public void WebcamPlayModeTracksAnAnchorAtItsPoseUntilUnconfigured()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            // No play mode is set in this test. It depends on being in the editor with a webcam
            // device present.
            Player.AddWebCamDevice("Desk Cam");
            var vuforia = BehindTheChecks.StartArScene();
            // The eight pixels only fill the 4x2 frame. Their values play no part here; the frame
            // just has to be delivered.
            Player.PushWebCamImage("Desk Cam", 4, 2, new Color32[8]);
            Player.RunFrame();

            var rotation = Quaternion.AngleAxis(30f, Vector3.up);
            var anchor = vuforia.ObserverFactory.CreateAnchorBehaviour("Table", new Vector3(1f, 0f, 2f), rotation);
            var statuses = new List<Status>();
            // The handler is attached before the next frame runs, so the first TRACKED report is
            // recorded.
            anchor.OnTargetStatusChanged += (behaviour, status) => statuses.Add(status.Status);
            Player.RunFrame();
            Assert.True(anchor.transform.position == new Vector3(1f, 0f, 2f));
            Assert.True(anchor.transform.rotation == rotation);
            // After unconfiguring, the next frame must report NO_POSE and clear the ID. Because
            // the list must hold exactly two entries, a repeated TRACKED report would fail the
            // test.
            anchor.UnconfigureAnchor();
            Player.RunFrame();

            Assert.Equal(new[] { Status.TRACKED, Status.NO_POSE }, statuses);
            Assert.Null(anchor.ID);
        }

        [Fact]
        public void AnchorNamesMustBeValidAndUnique()
        {
            BehindTheChecks.StartPlayer();
            var factory = BehindTheChecks.StartArScene().ObserverFactory;

            factory.CreateAnchorBehaviour("Table", Vector3.zero, Quaternion.identity);

            // The same name with a different pose is still rejected, so uniqueness depends on the
            // name alone. ThrowsAny accepts any exception type, so only the message text is
            // checked.
            Assert.Contains("already exists", Assert.ThrowsAny<Exception>(
                () => factory.CreateAnchorBehaviour("Table", Vector3.one, Quaternion.identity)).Message);
            // A name made of one space counts as invalid.
            Assert.Contains("Invalid anchor name", Assert.ThrowsAny<Exception>(
                () => factory.CreateAnchorBehaviour(" ", Vector3.one, Quaternion.identity)).Message);
        }
    }
}
