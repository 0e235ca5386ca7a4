// Stand-in for Android.OS: the main thread's message loop (Looper, Handler), Bundle, IParcelable and Environment
// (external storage under the VELVOLIO_STORAGE setting). The thread that runs the loop is the main thread while
// it runs it; the host runs it with Looper.RunOnce/RunUntil/RunFor/Loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Xamarin.Forms.Platform.Android")]

namespace Android
{
    /// <summary>Where this assembly prints; Forms.Init points it at StandInHost.Print.</summary>
    internal static class StandIn
    {
        internal static Action<string> Print = Console.WriteLine;
    }
}

namespace Android.OS
{
    public sealed class Looper
    {
        private static readonly Looper mainLooper = new Looper();
        private readonly List<KeyValuePair<DateTime, Action>> queue = new List<KeyValuePair<DateTime, Action>>();
        private readonly SynchronizationContext context;
        private Thread thread;
        private int depth;

        private Looper()
        {
            context = new LoopContext(this);
        }

        public static Looper MainLooper => mainLooper;

        public static bool IsMainThread => mainLooper.thread == Thread.CurrentThread;

        /// <summary>Runs every item due now; false if none was due.</summary>
        public static bool RunOnce()
        {
            return mainLooper.Run(mainLooper.RunDue);
        }

        /// <summary>Runs the loop on the calling thread until done() or the timeout; returns done().</summary>
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            return mainLooper.Run(() =>
            {
                while (!done() && DateTime.UtcNow < end)
                {
                    if (!mainLooper.RunDue())
                    {
                        mainLooper.Wait(end);
                    }
                }
                return done();
            });
        }

        public static void RunFor(TimeSpan time)
        {
            RunUntil(() => false, time);
        }

        public static void Loop()
        {
            RunUntil(() => false, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Stand-in only: what ending the app's process does to its main loop: the pending posts and timers
        /// are dropped.</summary>
        public static void DropPending()
        {
            lock (mainLooper.queue)
            {
                mainLooper.queue.Clear();
            }
        }

        internal void Post(Action action, long delayMillis)
        {
            lock (queue)
            {
                var due = DateTime.UtcNow.AddMilliseconds(delayMillis);
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Key > due)
                {
                    i--;
                }
                queue.Insert(i, new KeyValuePair<DateTime, Action>(due, action));
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Runs work on the calling thread as the main thread (with the loop's SynchronizationContext).</summary>
        internal T Run<T>(Func<T> work)
        {
            lock (queue)
            {
                if (depth > 0 && thread != Thread.CurrentThread)
                {
                    throw new InvalidOperationException("The main loop is running on another thread.");
                }
                thread = Thread.CurrentThread;
                depth++;
            }
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                return work();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                lock (queue)
                {
                    depth--;
                }
            }
        }

        private bool RunDue()
        {
            List<Action> due = new List<Action>();
            lock (queue)
            {
                var now = DateTime.UtcNow;
                while (queue.Count > 0 && queue[0].Key <= now)
                {
                    due.Add(queue[0].Value);
                    queue.RemoveAt(0);
                }
            }
            foreach (var action in due)
            {
                action();
            }
            return due.Count > 0;
        }

        private void Wait(DateTime end)
        {
            lock (queue)
            {
                var until = queue.Count > 0 && queue[0].Key < end ? queue[0].Key : end;
                var wait = until - DateTime.UtcNow;
                // Waits at most 10 ms so that done() is checked again for changes made by other threads.
                if (wait > TimeSpan.Zero)
                {
                    Monitor.Wait(queue, wait < TimeSpan.FromMilliseconds(10) ? wait : TimeSpan.FromMilliseconds(10));
                }
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Looper looper;

            public LoopContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state), 0);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.thread == Thread.CurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Post(() => { d(state); done.Set(); }, 0);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Post(action, delayMillis);
            return true;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    public interface IParcelable
    {
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>The device's external storage root: the VELVOLIO_STORAGE setting, default ./device/storage.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var root = System.Environment.GetEnvironmentVariable("VELVOLIO_STORAGE");
                return new Java.IO.File(string.IsNullOrEmpty(root) ? "device/storage" : root);
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
        }
    }
}
