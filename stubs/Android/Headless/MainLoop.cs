// Stand-in for Android's main thread (the looper): one thread, one queue, and a SynchronizationContext on it so that await
// continuations come back to it.
// RunUntilIdle runs the queued work on the calling main thread and returns when the app is idle:
//   - no work was queued or run for 300 ms, and
//   - no async void method started on the main thread is still running, unless a dialog with buttons is open (the app waits
//     for the user) or no work was queued or run for 3 s;
//   - it always returns after 20 s.
// After each work item the shown pages get their Appearing/Disappearing (Screen.Track). An exception escaping a work item is
// offered to AndroidEnvironment.UnhandledExceptionRaiser, written to stderr and, when not handled, shown on the next screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Runtime;

namespace Android.Headless
{
    public static class MainLoop
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static readonly LoopContext Context = new LoopContext();
        static Thread _main;
        static long _lastWork;
        static int _running;

        public static bool IsMainThread => Thread.CurrentThread == _main;

        public static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                _lastWork = Clock.ElapsedMilliseconds;
                Monitor.PulseAll(Gate);
            }
        }

        // Makes the calling thread the main thread.
        internal static void Attach()
        {
            _main = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        internal static void RunUntilIdle()
        {
            if (!IsMainThread)
                throw new InvalidOperationException("RunUntilIdle must run on the main thread.");
            SynchronizationContext.SetSynchronizationContext(Context);
            var start = Clock.ElapsedMilliseconds;
            lock (Gate)
                _lastWork = start;
            Screen.Track();
            while (Clock.ElapsedMilliseconds - start < 20000)
            {
                Action work = null;
                lock (Gate)
                {
                    if (Queue.Count > 0)
                        work = Queue.Dequeue();
                    else
                    {
                        var quiet = Clock.ElapsedMilliseconds - _lastWork;
                        if (quiet >= 300 && (_running == 0 || quiet >= 3000 || Overlay.Dialogs.Any(d => d.Buttons.Count > 0)))
                            return;
                        Monitor.Wait(Gate, 50);
                        continue;
                    }
                }
                Run(work);
                Screen.Track();
                lock (Gate)
                    _lastWork = Clock.ElapsedMilliseconds;
            }
        }

        internal static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                if (!AndroidEnvironment.Raise())
                    Overlay.Note("error: " + e.Message);
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLoop.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref _running);
            public override void OperationCompleted() => Interlocked.Decrement(ref _running);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
