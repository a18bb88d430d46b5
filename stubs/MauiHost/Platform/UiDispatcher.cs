// Stand-in for MAUI's platform head (stubs/MauiHost): the one UI thread of the app, a thread that
// runs a queue, with the IDispatcher and IDispatcherProvider that MAUI asks for.
using System.Collections.Concurrent;

namespace MauiHost;

public sealed class UiDispatcher : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;

    public static UiDispatcher Current { get; private set; }

    UiDispatcher()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    /// <summary>Starts the UI thread once and makes it MAUI's dispatcher.</summary>
    public static UiDispatcher Start()
    {
        if (Current == null)
        {
            Current = new UiDispatcher();
            DispatcherProvider.SetCurrent(Current);
        }
        return Current;
    }

    void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new UiContext(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer(this);

    /// <summary>
    /// Every thread gets this one dispatcher here, unlike MAUI's platform providers, which give
    /// null on a thread that has no dispatcher of its own.
    /// </summary>
    public IDispatcher GetForCurrentThread() => this;

    sealed class UiContext(UiDispatcher dispatcher) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => dispatcher.Dispatch(() => d(state));
    }

    sealed class UiTimer(UiDispatcher dispatcher) : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            timer ??= new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
