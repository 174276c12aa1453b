/*
 * Checks how VuforiaConfiguration is filled in and read. Each test starts a player, registers a
 * configuration asset under the "VuforiaConfiguration" resource name, and may set private fields
 * on it through reflection. Only then does it read VuforiaConfiguration.Instance or run the
 * engine, so the asset must be added before the first access. The tests cover defaults that
 * replace a low division count and empty shaders, material copies served by the runtime resources
 * register, the scene scale reset on one Android device model, and log filtering by level together
 * with the library version and build preset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Jobs 34 and 35: the configuration asset with its defaults filled in, the runtime resources
    /// register, the virtual scene scale; the log level, library version and build preset.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Private instance fields, used to set serialized values that have no public setter.
        /// </summary>
        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void ConfigurationGetsDefaultShadersDivisionsAndRuntimeResources()
        {
            BehindTheChecks.StartPlayer();
            var asset = ScriptableObject.CreateInstance<VuforiaConfiguration>();
            // Set below the expected value; reading Instance is expected to raise it to 2.
            asset.VideoBackground.NumDivisions = 1;
            Player.AddResource("VuforiaConfiguration", asset);
            var register = ScriptableObject.CreateInstance<VuforiaRuntimeResourcesRegister>();
            var depthMask = new Material(Shader.Find("DepthMask")) { name = "DepthMask" };
            // The register's material list is private, so reflection puts one DepthMask material
            // in it; the copy check below compares against this object.
            typeof(VuforiaRuntimeResourcesRegister).GetField("mDepthMaskMaterials", FIELDS).SetValue(register, new[] { depthMask });
            Player.AddResource("BuiltInRuntimeResourcesRegister", register);
            // Reset to null before Instance is read; the register added above is then expected to
            // be the one served.
            VuforiaRuntimeResourcesRegister.SourceRegister = null;

            var configuration = VuforiaConfiguration.Instance;

            Assert.Same(asset, configuration);
            Assert.Equal(2, configuration.VideoBackground.NumDivisions);
            Assert.Equal("Custom/VideoBackground", configuration.VideoBackground.VideoBackgroundShader.name);
            Assert.Equal("Unlit/Texture", configuration.VideoBackground.unlitShader.name);
            Assert.Equal(new[] { "DepthMask", "Custom/DepthContour", "Unlit/Transparent" }, new[]
            {
                configuration.Shaders.DepthMaskShader.name, configuration.Shaders.OutlineShader.name,
                configuration.Shaders.UnlitTransparentShader.name
            });
            // The register serves copies of its materials.
            Assert.Same(register, configuration.RuntimeResources.Register);
            // The material served is a different object from the stored one but shares its shader.
            Material copy = configuration.RuntimeResources.Register.DepthMaskMaterials[0];
            Assert.NotSame(depthMask, copy);
            Assert.Same(depthMask.shader, copy.shader);
        }

        [Fact]
        public void MagicLeapTurnsOffTheVirtualSceneScale()
        {
            BehindTheChecks.StartPlayer();
            // Android together with this device model is the case where the virtual scene scale
            // factor is expected to be forced to 1.
            Player.Platform = RuntimePlatform.Android;
            Player.DeviceModel = "Magic Leap 2";
            var asset = ScriptableObject.CreateInstance<VuforiaConfiguration>();
            // A factor of 10 makes the reset show up as exactly one "10 -> 1" update.
            typeof(VuforiaConfiguration.GenericVuforiaConfiguration).GetField("mVirtualSceneScaleFactor", FIELDS).SetValue(asset.Vuforia, 10f);
            Player.AddResource("VuforiaConfiguration", asset);
            var updates = new List<string>();
            Action<float, float> onUpdated = (current, next) => updates.Add(current + " -> " + next);
            // The event is static, so the handler is removed in finally; this keeps it from
            // catching updates in other tests even if CreateDependencies throws.
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated += onUpdated;
            try
            {
                BehindTheChecks.CreateDependencies();
            }
            finally
            {
                VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated -= onUpdated;
            }

            Assert.Equal(new[] { "10 -> 1" }, updates);
            Assert.Equal(1f, VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor);
        }

        /// <summary>
        /// With ERROR the engine failure line is expected in the log, and with NONE it is filtered
        /// out; the init error event fires in both cases.
        /// </summary>
        [Theory]
        [InlineData(LogLevel.ERROR, true)]
        [InlineData(LogLevel.NONE, false)]
        public void LogLevelOfTheConfigurationFiltersTheLog(LogLevel level, bool errorLogged)
        {
            var log = BehindTheChecks.StartPlayer();
            var asset = ScriptableObject.CreateInstance<VuforiaConfiguration>();
            typeof(VuforiaConfiguration.GenericVuforiaConfiguration).GetField("mLogLevel", FIELDS).SetValue(asset.Vuforia, level);
            Player.AddResource("VuforiaConfiguration", asset);
            var errors = new List<VuforiaInitError>();
            VuforiaApplication.Instance.OnVuforiaInitialized += errors.Add;
            try
            {
                // The program's own dependencies, whose engine fails at the licence check.
                CoreDependencies.Instance.Engine.Init();
            }
            finally
            {
                // Log.LogLevel is static, so it is put back to ALL whatever the asset's level did
                // to it, leaving the log unfiltered for other tests.
                Log.LogLevel = LogLevel.ALL;
            }

            Assert.Equal(new[] { VuforiaInitError.LICENSE_CONFIG_INVALID_KEY }, errors);
            Assert.Equal(errorLogged, log.Exists(line => line.StartsWith("Error: Failed to create Vuforia engine")));
            Assert.Equal("0.1.0 (stand-in)", VuforiaApplication.GetVuforiaLibraryVersion());
            Assert.Equal(Engine.BuildPreset.Public, Engine.GetBuildPreset());
        }
    }
}
