using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 16: virtual buttons on an image target. No component offers them, so the test drives
    /// the observer factory behind the public one.
    /// </summary>
    public class VirtualButtonTests
    {
        [Fact]
        public void VirtualButtonReportsItsStateEveryFrame()
        {
            BehindTheChecks.StartPlayer();
            var vuforia = BehindTheChecks.StartArScene();
            var board = vuforia.ObserverFactory.CreateImageTarget(ModelTargetTests.Database, "Board");

            var factory = (Vuforia.Internal.Core.ObserverFactory)vuforia.ObserverFactory.Factory;
            var area = new RectangleData { TopLeft = new Vector2(-0.1f, 0.05f), BottomRight = new Vector2(0.1f, -0.05f) };

            var button = factory.CreateVirtualButtonObserver((ImageTargetObserver)board.Observer, area, Sensitivity.HIGH);
            var states = new List<VirtualButtonState>();
            button.OnVirtualButtonUpdated += states.Add;
            button.Activate();
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(new[] { VirtualButtonState.NOT_OBSERVED, VirtualButtonState.NOT_OBSERVED }, states);
            Assert.Equal(Sensitivity.HIGH, button.Sensitivity);
            Assert.True(button.SetSensitivity(Sensitivity.LOW));
            Assert.Equal(Sensitivity.LOW, button.Sensitivity);
            Assert.Equal(new Vector2(0.1f, -0.05f), button.Area.BottomRight);
        }
    }
}
