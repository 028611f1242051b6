// Stand-in of the phone's main thread: one queue of work run on the thread that drives the phone,
// with the SynchronizationContext that awaits on the main thread return to.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Stubs
{
    public static class MainLooper
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly LooperContext context = new LooperContext();
        static int operations;

        public static Thread Thread { get; private set; }

        /// <summary>Runs after the queue empties, before the looper decides it is idle.</summary>
        public static event Action Idle;

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on this thread as the main thread, then everything it leads to until the phone is idle.</summary>
        public static void Run(Action action, int timeoutMilliseconds = 20000)
        {
            var previous = SynchronizationContext.Current;
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Post(action);
                var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
                while (true)
                {
                    while (queue.TryTake(out var next))
                        next();
                    Idle?.Invoke();
                    int wait = Volatile.Read(ref operations) > 0 ? (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds) : 30;
                    if (!queue.TryTake(out var more, wait))
                        break;
                    more();
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    queue.Add(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
