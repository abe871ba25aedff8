// Stand-in for Xamarin.Forms' Device and DependencyService, and for the phone's UI thread:
// one thread runs every posted callback; it counts the async void operations started on it, so the
// device stand-in (or a test) knows when a tap's handlers are done.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    /// <summary>What the phone does for the app: asks the user, shows what is opened or shared.</summary>
    public static class Host
    {
        /// <summary>Asks the user: title, message and choices (none: a free text); the answer is the choice's text.</summary>
        public static Func<string, string, string[], Task<string>> Ask;

        /// <summary>Shows what the phone would open or share.</summary>
        public static Action<string> Show = Console.WriteLine;
    }

    public sealed class UiThread : SynchronizationContext
    {
        public static UiThread Current { get; private set; }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int operations, busy;

        public Exception Crash { get; set; }

        public UiThread()
        {
            Current = this;
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Crash = e;
                    }
                    Interlocked.Decrement(ref busy);
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref busy);
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
            {
                d(state);
                return;
            }
            var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Runs the action on the UI thread and waits until it and all it started are done, or until stop says so.</summary>
        public void Run(Action action, Func<bool> stop = null)
        {
            Post(_ => action(), null);
            WaitIdle(stop);
        }

        public void WaitIdle(Func<bool> stop = null)
        {
            int quiet = 0;
            while (quiet < 10)
            {
                Thread.Sleep(10);
                if (stop != null && stop())
                    return;
                quiet = Volatile.Read(ref busy) == 0 && Volatile.Read(ref operations) == 0 ? quiet + 1 : 0;
            }
        }
    }
}

namespace Xamarin.Forms
{
    public static class Device
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (StandIn.UiThread.Current == null)
                action();
            else
                StandIn.UiThread.Current.Post(_ => action(), null);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            registered[typeof(T)] = typeof(TImpl);
        }

        public static T Get<T>() where T : class
        {
            return registered.TryGetValue(typeof(T), out var type) ? (T)Activator.CreateInstance(type) : null;
        }
    }
}
