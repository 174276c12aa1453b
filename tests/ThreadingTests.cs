using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Host;
using Object = UnityEngine.Object;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 38: work done on the observer creation thread and handed back to Unity's main thread,
    /// and coroutines that give up after a timeout.
    /// </summary>
    public class ThreadingTests
    {
        [Fact]
        public void WorkOnTheCreationThreadRunsItsUnityPartOnTheMainThread()
        {
            BehindTheChecks.StartPlayer();
            UnityLifeCycleListener listener = null;
            Player.Start("Main", () => listener = new GameObject("Listener").AddComponent<UnityLifeCycleListener>());
            var mainThread = new UnityMainThreadTaskScheduler(listener);
            int mainThreadId = Thread.CurrentThread.ManagedThreadId;
            using (var cancellation = new CancellationTokenSource())
            {
                var creationThread = new SingleThreadTaskScheduler(cancellation.Token);
                Func<string> create = () => Thread.CurrentThread.Name + " " +
                    (mainThread.RunOnMainThread(() => Thread.CurrentThread.ManagedThreadId) == mainThreadId);
                Func<int> fail = () => throw new InvalidOperationException("not registered");
                var created = Task.Factory.StartNew(create, cancellation.Token, TaskCreationOptions.None, creationThread);
                var failed = Task.Factory.StartNew(() => mainThread.RunOnMainThread(fail), cancellation.Token,
                    TaskCreationOptions.None, creationThread);
                for (int frame = 0; frame < 1000 && !failed.IsCompleted; frame++)
                {
                    Player.RunFrame();
                    Thread.Sleep(1);
                }

                // An exception on the main thread reaches the waiting thread instead of leaving it
                // blocked; the tasks ran in turn, so the first one is done too.
                Assert.True(failed.IsFaulted);
                Assert.IsType<InvalidOperationException>(failed.Exception.InnerException);
                Assert.Equal("Async Observer Creation Thread True", created.Result);
                cancellation.Cancel();
            }
        }

        [Fact]
        public void CloudAreaTargetMeshObserverIsCreatedOnTheCreationThread()
        {
            BehindTheChecks.StartPlayer();
            PostingThreads posting = null;
            var hall = AreaTargetTests.StartCloudAreaTarget("secret", () =>
            {
                // The context the listener took in Awake now notes who hands work to the main thread.
                var listener = Object.FindObjectOfType<UnityLifeCycleListener>();
                posting = new PostingThreads(listener.UnitySynchronizationContext);
                typeof(UnityLifeCycleListener).GetProperty("UnitySynchronizationContext").SetValue(listener, posting);
            });
            var meshBehaviour = hall.GetComponent<RuntimeMeshBehaviour>();
            for (int frame = 0; frame < 1000 && meshBehaviour.Observer == null; frame++)
            {
                Thread.Sleep(1);
                Player.RunFrame();
            }

            Assert.IsType<MeshObserver>(meshBehaviour.Observer);
            Assert.Equal(new[] { "Async Observer Creation Thread" }, posting.Names);
        }

        [Fact]
        public void WaitForTheFirstWebcamImageTimesOut()
        {
            var log = BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            Player.AddWebCamDevice("Broken Cam");
            var engine = BehindTheChecks.CreateDependencies();
            Player.Start("Main", PlayModeTests.BuildARCamera);

            engine.Init();
            Player.RunFrame(6f);
            Assert.DoesNotContain(log, line => line.Contains("delivered no image"));
            Player.RunFrame(6f);
            Player.RunFrame(6f);

            Assert.Contains("Error: The webcam 'Broken Cam' delivered no image.", log);
            Assert.False(VuforiaApplication.Instance.IsInitialized);
        }

        /// <summary>
        /// The main thread's context as the SDK's life cycle listener took it, noting the threads
        /// that hand work to the main thread through it.
        /// </summary>
        class PostingThreads : SynchronizationContext
        {
            readonly SynchronizationContext mMainThread;

            public readonly ConcurrentQueue<string> Names = new ConcurrentQueue<string>();

            public PostingThreads(SynchronizationContext mainThread)
            {
                mMainThread = mainThread;
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                Names.Enqueue(Thread.CurrentThread.Name);
                mMainThread.Post(callback, state);
            }
        }
    }
}
