// Stand-in host (the phone's part) for running the app as text: the phone's main (UI) thread.
// A single-threaded SynchronizationContext: a queue of posted callbacks that RunUntilIdle runs on
// the calling thread until the app has no work left (queue empty, no async-void operation open, no
// HttpClient request in flight, and that for a short settle time).
using System.Diagnostics;

namespace Phone;

internal sealed class MainLoop : SynchronizationContext
{
    private readonly object _gate = new();
    private readonly Queue<(SendOrPostCallback Callback, object? State)> _queue = new();
    private int _operations;

    /// <summary>The thread running RunUntilIdle, null between pumps.</summary>
    public Thread? PumpingThread { get; private set; }

    /// <summary>Gets what a callback throws (an async-void method's exception lands here).</summary>
    public Action<Exception>? OnError { get; set; }

    public override void Post(SendOrPostCallback d, object? state)
    {
        lock (_gate)
        {
            _queue.Enqueue((d, state));
            Monitor.PulseAll(_gate);
        }
    }

    public override SynchronizationContext CreateCopy() => this;

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted()
    {
        Interlocked.Decrement(ref _operations);
        lock (_gate)
            Monitor.PulseAll(_gate);
    }

    /// <summary>
    /// Runs posted callbacks on this thread until idle (true) or until the timeout (false).
    /// </summary>
    public bool RunUntilIdle(TimeSpan timeout, TimeSpan settle)
    {
        var previous = Current;
        SetSynchronizationContext(this);
        PumpingThread = Thread.CurrentThread;
        var clock = Stopwatch.StartNew();
        TimeSpan? idleSince = null;
        try
        {
            while (clock.Elapsed < timeout)
            {
                (SendOrPostCallback Callback, object? State) next;
                lock (_gate)
                {
                    if (!_queue.TryDequeue(out next))
                    {
                        if (Volatile.Read(ref _operations) > 0 || HttpWatch.InFlight > 0)
                            idleSince = null;
                        else if (idleSince is null)
                            idleSince = clock.Elapsed;
                        else if (clock.Elapsed - idleSince.Value >= settle)
                            return true;
                        Monitor.Wait(_gate, 5);
                        continue;
                    }
                }
                idleSince = null;
                try
                {
                    next.Callback(next.State);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
            }
            return false;
        }
        finally
        {
            PumpingThread = null;
            SetSynchronizationContext(previous);
        }
    }
}

/// <summary>Counts HttpClient requests in flight (HttpRequestOut Start/Stop), process-wide.</summary>
internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
{
    private static int s_inFlight;
    private static int s_installed;

    public static int InFlight => Volatile.Read(ref s_inFlight);

    public static void Install()
    {
        if (Interlocked.Exchange(ref s_installed, 1) == 0)
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
    }

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object?> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            Interlocked.Increment(ref s_inFlight);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            Interlocked.Decrement(ref s_inFlight);
    }

    public void OnCompleted() { }

    public void OnError(Exception error) { }
}
