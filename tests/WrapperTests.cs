using System;
using System.IO;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Drives the wrapper layer (002_Vuforia) over the native stand-in as the Unity-side code calls it:
    /// the licence check of the config set first, then, behind it, an engine made from a config set
    /// that holds no licence config (a set no program path makes).
    /// </summary>
    public class WrapperTests
    {
        #region Helpers

        /// <summary>
        /// The device database of these tests, in the stand-in's text form.
        /// </summary>
        private static readonly string sDatabase = Path.Combine(AppContext.BaseDirectory, "Data", "Targets.txt");

        private static VuEngine CreateEngineBehindLicenceCheck()
        {
            using (VuEngineConfigSet configSet = VuEngineConfigSet.Create())
            {
                VuEngine engine = VuEngine.Create(configSet, out int error);
                Assert.Equal(0, error);
                return engine;
            }
        }

        private static IVuImageTargetObserver CreateImageTarget(VuEngine engine, string targetName, out VuImageTargetCreationError error)
        {
            // As ObserverFactory does: created inactive, activated later.
            VuImageTargetConfig config = new VuImageTargetConfig { databasePath = sDatabase, targetName = targetName, activate = VuBool.FALSE };
            return engine.CreateImageTargetObserver(config, out error);
        }

        #endregion

        #region Tests

        [Theory]
        [InlineData("", (int)VuLicenseConfigError.LICENSE_CONFIG_MISSING_KEY)]
        // The key of 001_part/src/VuforiaLicense.cs
        [InlineData("YOUR_VUFORIA_LICENSE_KEY", (int)VuLicenseConfigError.LICENSE_CONFIG_INVALID_KEY)]
        public void ConfigSetWithLicenceIsRefused(string key, int expectedError)
        {
            using (VuEngineConfigSet configSet = VuEngineConfigSet.Create())
            {
                Assert.True(configSet.AddLicenseConfig(new VuLicenseConfig { key = key }));
                Assert.Null(VuEngine.Create(configSet, out int error));
                Assert.Equal(expectedError, error);
            }
        }

        [Fact]
        public void EngineStartsBehindLicenceCheck()
        {
            using (VuEngine engine = CreateEngineBehindLicenceCheck())
            {
                Assert.True(engine.Start());
                Assert.True(engine.Running);
                Assert.True(engine.Stop());
                Assert.False(engine.Running);
            }
        }

        [Fact]
        public void ImageTargetObserverReadsBackItsDatabaseTarget()
        {
            using (VuEngine engine = CreateEngineBehindLicenceCheck())
            {
                IVuImageTargetObserver observer = CreateImageTarget(engine, "Astronaut", out VuImageTargetCreationError error);
                Assert.Equal(VuImageTargetCreationError.NONE, error);
                Assert.Equal("Astronaut", observer.TargetName);
                Assert.Equal(0.2f, observer.TargetSize.x);
                Assert.Equal(0.15f, observer.TargetSize.y);
            }
        }

        [Fact]
        public void UnknownImageTargetIsNotFound()
        {
            using (VuEngine engine = CreateEngineBehindLicenceCheck())
            {
                Assert.Null(CreateImageTarget(engine, "Nobody", out VuImageTargetCreationError error));
                Assert.Equal(VuImageTargetCreationError.TARGET_NOT_FOUND, error);
            }
        }

        [Fact]
        public void ActivatedObserverIsObservedWithoutPose()
        {
            using (VuEngine engine = CreateEngineBehindLicenceCheck())
            {
                IVuImageTargetObserver observer = CreateImageTarget(engine, "Astronaut", out _);
                Assert.True(engine.Start());
                Assert.True(observer.Activate());
                using (IVuState state = engine.AcquireLatestState())
                {
                    IVuObservation observation = Assert.Single(state.Observations);
                    Assert.Equal(VuObservationType.IMAGE_TARGET, observation.ObservationType);
                    Assert.Equal(observer.Id, observation.ObserverId);
                    Assert.Equal(VuObservationPoseStatus.NO_POSE, ((IVuObservationWithPose)observation).PoseInfo.poseStatus);
                    Assert.False(state.HasCameraFrame);
                }
            }
        }

        #endregion
    }
}
