// Stands in for Mono.Android's Android.OS: Bundle, Build, the main Looper (one UI thread) and Handler (timers posting to it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public interface IBinder { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub fixes the level at R (30), whereas Android reports the API level of the
            /// device it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }
        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public object Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) as string;
    }

    /// <summary>The message loop of one thread. MainLooper is the UI thread: lifecycle calls, intents and Forms' main-thread work run there.</summary>
    public sealed class Looper
    {
        private static readonly Lazy<Looper> s_Main = new Lazy<Looper>(() => new Looper("main"));
        [ThreadStatic] private static Looper t_Current;
        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();

        public static Looper MainLooper => s_Main.Value;
        public static Looper MyLooper() => t_Current;
        public Thread Thread { get; }
        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        private Looper(string name)
        {
            Thread = new Thread(Loop) { Name = name, IsBackground = true };
            Thread.Start();
        }

        private void Loop()
        {
            t_Current = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            // An exception escaping a message ends the process, as an uncaught exception on Android's main thread does.
            foreach (var action in m_Queue.GetConsumingEnumerable())
                action();
        }

        internal void Post(Action action) => m_Queue.Add(action);

        /// <summary>Runs the action on this looper and waits for it (inline when already on it); its exception is rethrown to the caller.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrentThread) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (System.Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
                done.Wait();
            }
            error?.Throw();
        }

        public T Invoke<T>(Func<T> func) { T result = default; Invoke(() => { result = func(); }); return result; }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper m_Looper;
            public LooperSynchronizationContext(Looper looper) { m_Looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => m_Looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => m_Looper.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper m_Looper;
        private readonly List<Pending> m_Pending = new List<Pending>();

        private sealed class Pending { public Action Action; public Timer Timer; }

        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()")) { }
        public Handler(Looper looper) { m_Looper = looper; }

        public Looper Looper => m_Looper;

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            var pending = new Pending { Action = action };
            lock (m_Pending)
            {
                m_Pending.Add(pending);
                if (delayMillis > 0)
                    pending.Timer = new Timer(_ => m_Looper.Post(() => Run(pending)), null, delayMillis, Timeout.Infinite);
                else
                    m_Looper.Post(() => Run(pending));
            }
            // This stub always returns true, whereas Android returns false when the looper is
            // exiting.
            return true;
        }

        private void Run(Pending pending)
        {
            lock (m_Pending)
            {
                if (!m_Pending.Remove(pending))
                    return;
                pending.Timer?.Dispose();
            }
            pending.Action();
        }

        public void RemoveCallbacks(Action action)
        {
            lock (m_Pending)
            {
                foreach (var pending in m_Pending.FindAll(p => p.Action.Equals(action)))
                {
                    pending.Timer?.Dispose();
                    m_Pending.Remove(pending);
                }
            }
        }
    }
}
