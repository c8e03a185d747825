// Stand-in for Mono.Android's Android.OS (not served here): the main looper that runs the app's one UI thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        /// <summary>The device's shared storage: the data folder the device was started with.</summary>
        public static Java.IO.File ExternalStorageDirectory { get; set; } = new Java.IO.File(System.IO.Path.GetTempPath());
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        LollipopMr1 = 22,
        N = 24,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }

    /// <summary>
    /// The main thread: callbacks posted to it run one at a time, in order, on the thread that
    /// runs Loop; it is also that thread's SynchronizationContext, so awaits in the app come back to it.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _pending;
        private long _lastWork = System.Environment.TickCount64;

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        /// <summary>Posts the action after a delay; it counts as pending work from now on.</summary>
        public void PostDelayed(Action action, int delayMilliseconds)
        {
            Interlocked.Increment(ref _pending);
            System.Threading.Tasks.Task.Delay(delayMilliseconds).ContinueWith(_ =>
            {
                Post(action);
                Interlocked.Decrement(ref _pending);
            });
        }

        /// <summary>Runs the posted callbacks on this thread; an exception of one is reported and the loop goes on.</summary>
        public void Loop(Action<Exception> onError)
        {
            Thread = System.Threading.Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
                finally
                {
                    Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        /// <summary>Waits until nothing has run for quietMilliseconds, at most timeoutMilliseconds.</summary>
        public void WaitIdle(int quietMilliseconds = 500, int timeoutMilliseconds = 30000)
        {
            var end = System.Environment.TickCount64 + timeoutMilliseconds;
            Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
            while (System.Environment.TickCount64 < end &&
                   (Volatile.Read(ref _pending) > 0 || System.Environment.TickCount64 - Interlocked.Read(ref _lastWork) < quietMilliseconds))
            {
                System.Threading.Thread.Sleep(20);
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public void PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.PostDelayed(action, (int)delayMillis);
        }
    }
}
