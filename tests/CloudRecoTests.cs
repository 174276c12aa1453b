/*
 * Checks cloud recognition two ways. A behaviour created at run time through the observer factory
 * with both keys is enabled, then disabled, then destroyed across three frames, while its result
 * and error events are collected. A behaviour placed in the scene with only an access key is
 * expected to raise one missing-authentication init error on the first frame. Both tests start the
 * player and AR scene through BehindTheChecks before touching the behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 13: cloud recognition of image targets through a CloudRecoBehaviour, made at run time or
    /// set up in the scene.
    /// </summary>
    public class CloudRecoTests
    {
        [Fact]
        public void CloudRecoBehaviourQueriesWithoutErrors()
        {
            var log = BehindTheChecks.StartPlayer();
            var vuforia = BehindTheChecks.StartArScene();

            var cloudReco = vuforia.ObserverFactory.CreateCloudRecoBehaviour("access", "secret");
            var results = new List<CloudRecoBehaviour.CloudRecoSearchResult>();
            var errors = new List<CloudRecoBehaviour.QueryError>();
            cloudReco.OnNewSearchResult += results.Add;
            cloudReco.OnUpdateError += errors.Add;
            // Each of the three frames runs one stage of the behaviour's life: enabled, disabled,
            // then destroyed. No results, no errors and no log line about cloud recognition are
            // expected across any of them.
            Player.RunFrame();
            cloudReco.enabled = false;
            Player.RunFrame();
            Object.Destroy(cloudReco.gameObject);
            Player.RunFrame();

            Assert.Equal("Cloud Recognition", cloudReco.gameObject.name);
            Assert.Empty(results);
            Assert.Empty(errors);
            Assert.DoesNotContain(log, line => line.StartsWith("Exception") || line.Contains("cloud recognition"));
        }

        [Fact]
        public void SceneCloudRecoWithoutKeysReportsMissingAuthentication()
        {
            BehindTheChecks.StartPlayer();
            var errors = new List<CloudRecoBehaviour.InitError>();
            BehindTheChecks.StartArScene(() =>
            {
                // The secret key is left unset, and the expected SERVICE_MISSING_AUTHENTICATION
                // error rests on that.
                var cloudReco = new GameObject("Cloud Recognition").AddComponent<CloudRecoBehaviour>();
                cloudReco.AccessKey = "access";
                cloudReco.OnInitError += errors.Add;
            });
            Player.RunFrame();

            Assert.Equal(new[] { CloudRecoBehaviour.InitError.SERVICE_MISSING_AUTHENTICATION }, errors);
        }
    }
}
