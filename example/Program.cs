using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Vuforia;

namespace Example
{
    /// <summary>
    /// Plays the host's part of Unity for the scripts: starts the player (running the
    /// RuntimeInitializeOnLoadMethod methods), loads one scene built in code — an AR camera with
    /// VuforiaBehaviour, and an image target from the database that ships with the example once
    /// the engine has started — runs frames and prints what the scripts report.
    /// </summary>
    public static class Program
    {
        const string DATABASE = "Vuforia/Example.txt";
        const string TARGET = "Poster";
        const int FRAMES = 30;

        public static void Main()
        {
            Player.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

            Player.Start("Main", BuildScene);
            for (int i = 0; i < FRAMES; i++)
            {
                Player.RunFrame();
            }

            Console.WriteLine("After " + FRAMES + " frames: IsInitialized " + VuforiaApplication.Instance.IsInitialized
                              + ", IsRunning " + VuforiaApplication.Instance.IsRunning);
            Player.Quit();
        }

        static void BuildScene()
        {
            var arCamera = new GameObject("ARCamera") { tag = "MainCamera" };
            arCamera.AddComponent<Camera>();
            arCamera.AddComponent<VuforiaBehaviour>();

            VuforiaApplication.Instance.OnVuforiaInitialized += error => Console.WriteLine("Engine initialized: " + error);
            VuforiaApplication.Instance.OnVuforiaStarted += CreateTarget;
        }

        static void CreateTarget()
        {
            Console.WriteLine("Engine started");
            var target = VuforiaBehaviour.Instance.ObserverFactory.CreateImageTarget(DATABASE, TARGET);
            target.OnTargetStatusChanged += (behaviour, status) =>
                Console.WriteLine(behaviour.TargetName + ": " + status.Status + " (" + status.StatusInfo + ")");
        }
    }
}
