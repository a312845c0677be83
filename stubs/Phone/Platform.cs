// Stand-in host (the phone's part) for running the app as text: what Forms.Init would set up on a
// phone (Device.PlatformServices, Device.Info, the system resources) and the console dialogs.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone;

internal static class Platform
{
    private static readonly object s_gate = new();
    private static bool s_done;

    /// <summary>Once per process; the services act on whichever host started last (PhoneHost.Current).</summary>
    public static void Init()
    {
        lock (s_gate)
        {
            if (s_done)
                return;
            HttpWatch.Install();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            s_done = true;
        }
    }
}

internal sealed class PlatformServices : IPlatformServices
{
    private static readonly HashSet<Timer> s_timers = new();

    private static MainLoop? Loop => PhoneHost.Current?.Loop;

    public bool IsInvokeRequired => Loop?.PumpingThread is { } t && t != Thread.CurrentThread;
    /// <summary>
    /// Always reports Android, whatever machine runs this, where the real platform services report
    /// the device's own platform.
    /// </summary>
    public string RuntimePlatform => Device.Android;
    /// <summary>
    /// Fixed at Light, unlike the real platform services, which follow the system theme.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void BeginInvokeOnMainThread(Action action) =>
        (Loop ?? throw new InvalidOperationException("No phone host is running.")).Post(_ => action(), null);

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        var loop = Loop;
        Timer? timer = null;
        timer = new Timer(_ => loop?.Post(_ =>
        {
            if (callback())
                timer!.Change(interval, Timeout.InfiniteTimeSpan);
            else
                lock (s_timers) { s_timers.Remove(timer!); timer!.Dispose(); }
        }, null));
        lock (s_timers)
            s_timers.Add(timer);
        timer.Change(interval, Timeout.InfiniteTimeSpan);
    }

    public Ticker CreateTicker() => new LoopTicker();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
        NamedSize.Title => 22, NamedSize.Header => 24, NamedSize.Subtitle => 18, NamedSize.Caption => 12,
        _ => 14,
    };

    public Color GetNamedColor(string name) => Color.Default;
    /// <summary>
    /// Returns an empty stream without fetching the URI, unlike the real services, which download
    /// it.
    /// </summary>
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(Stream.Null);
    /// <summary>
    /// Gives null instead of the app's isolated storage.
    /// </summary>
    public IIsolatedStorageFile GetUserStoreForApplication() => null!;
    /// <summary>
    /// Prints the URI to the host's output instead of opening it in a browser; with no host running
    /// it does nothing.
    /// </summary>
    public void OpenUriAction(Uri uri) => PhoneHost.Current?.Out.WriteLine($"[open] {uri}");
    public void QuitApplication()
    {
        if (PhoneHost.Current is { } host)
            host.Quit = true;
    }
    /// <summary>
    /// Every view measures 100 by 40 whatever its content and constraints, where the real platform
    /// measures the native control.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(100, 40));

    /// <summary>Animation frames: every 16 ms while enabled, posted to the main loop.</summary>
    private sealed class LoopTicker : Ticker
    {
        private Timer? _timer;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => Loop?.Post(_ => SendSignals(-1), null), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

internal sealed class ScreenInfo : DeviceInfo
{
    public override Size PixelScreenSize => new(1080, 1920);
    public override Size ScaledScreenSize => new(360, 640);
    public override double ScalingFactor => 3;
}

internal sealed class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>Alerts and loading as lines; a confirm or a prompt reads the host's next input line.</summary>
internal sealed class ConsoleDialogs : IUserDialogs
{
    private readonly PhoneHost _host;

    public ConsoleDialogs(PhoneHost host) => _host = host;

    private static string Titled(string? title, string? message) =>
        string.IsNullOrEmpty(title) ? message ?? "" : string.IsNullOrEmpty(message) ? title : $"{title}: {message}";

    public IDisposable Alert(string message, string? title = null, string? okText = null)
    {
        _host.Out.WriteLine($"[Alert] {Titled(title, message)}");
        return new CancellationTokenSource();
    }

    public Task AlertAsync(string message, string? title = null, string? okText = null, CancellationToken? cancelToken = null)
    {
        Alert(message, title, okText);
        return Task.CompletedTask;
    }

    public Task<bool> ConfirmAsync(string message, string? title = null, string? okText = null, string? cancelText = null, CancellationToken? cancelToken = null)
    {
        _host.Out.Write($"[Confirm] {Titled(title, message)} (y/n) ");
        var answer = _host.ReadLine()?.Trim().ToLowerInvariant();
        return Task.FromResult(answer is "y" or "yes" or "ok");
    }

    public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
    {
        var hint = string.IsNullOrEmpty(config.Placeholder) ? "" : $" ({config.Placeholder})";
        _host.Out.Write($"[Prompt] {config.Title}{hint} (empty line cancels) ");
        var text = _host.ReadLine();
        return Task.FromResult(string.IsNullOrEmpty(text) ? new PromptResult(false, "") : new PromptResult(true, text));
    }

    public void ShowLoading(string? title = null, MaskType? maskType = null) => _host.Out.WriteLine($"[Loading] {title}");

    public void HideLoading()
    {
    }
}
