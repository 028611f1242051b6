// Stand-in of the phone's main thread: one thread that runs a queue of work, with the
// SynchronizationContext that awaits on the main thread return to.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Stubs
{
    public static class MainLooper
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly LooperContext context = new LooperContext();
        static readonly object gate = new object();
        static Thread thread;
        static int operations;
        static volatile bool busy;
        static Exception failure;

        /// <summary>Runs on the main thread once its queue is empty, before the phone counts as idle.</summary>
        public static event Action Idle;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the function on the main thread and returns its result, so nothing changes while it reads.</summary>
        public static T Read<T>(Func<T> read)
        {
            if (IsMainThread || thread == null)
                return read();
            T result = default(T);
            context.Send(_ => result = read(), null);
            return result;
        }

        /// <summary>
        /// Hands the action to the main thread and waits until the phone is idle: nothing queued, no
        /// async void handler still running, and the screen brought up to date. A failure on the main
        /// thread is thrown here.
        /// </summary>
        public static void Run(Action action, int timeoutMilliseconds = 20000)
        {
            lock (gate)
            {
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    thread.Start();
                }
            }
            if (IsMainThread)
            {
                action();
                return;
            }
            Post(action);
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            int quiet = 0;
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(5);
                if (queue.Count > 0 || busy || Volatile.Read(ref operations) > 0)
                {
                    quiet = 0;
                    continue;
                }
                if (++quiet < 4)
                    continue;
                using (var synced = new ManualResetEventSlim())
                {
                    Post(() => { try { Idle?.Invoke(); } finally { synced.Set(); } });
                    synced.Wait();
                }
                if (queue.Count == 0 && Volatile.Read(ref operations) == 0)
                    break;
                quiet = 0;
            }
            var error = Interlocked.Exchange(ref failure, null);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                busy = true;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Interlocked.CompareExchange(ref failure, e, null);
                }
                finally
                {
                    busy = false;
                }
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
