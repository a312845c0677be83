// Stand-in host (the phone's part) for running the app as text. Sets up the platform, the console
// dialogs and (when API_BASE_URL is unset) the server stand-in, starts the app, then takes commands:
//   N          tap control N (button, list row, tappable label, switch, toolbar item; an entry gets focus)
//   N text     type into entry N, pick item N of a picker (text or 1-based index), set date N (dd/MM/yyyy)
//   menu       show the master page     back   the back button     q   quit     (empty)  refresh
//   notify TYPE  a push notification of that type arrives and is tapped: the row is stored, the app opens again
// After each command it runs the app's work until idle and prints the screen.
using System.Globalization;
using JalneTix.Constants;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;

namespace Phone;

public sealed class PhoneHost : IDisposable
{
    private const string Help = "commands: N (tap/focus) | N text (type, pick, date dd/MM/yyyy) | menu | back | notify TYPE | q";
    private readonly Func<string?> _readLine;
    private WebApplication? _server;
    private bool _showMaster;

    /// <summary>The host started last; the platform services act on it.</summary>
    internal static PhoneHost? Current { get; private set; }

    internal MainLoop Loop { get; } = new();

    /// <param name="readLine">Where confirms, prompts (and Run's commands) read lines; null means end of input.</param>
    /// <param name="output">Where screens, alerts and loading lines go.</param>
    public PhoneHost(Func<string?> readLine, TextWriter output)
    {
        _readLine = readLine;
        Out = output;
        Loop.OnError = e => { Errors.Add(e); Out.WriteLine($"[crash] {e}"); };
    }

    public PhoneHost(TextReader input, TextWriter output) : this(input.ReadLine, output)
    {
    }

    public TextWriter Out { get; }

    /// <summary>Write each line read back to the output (for piped input and tests).</summary>
    public bool EchoInput { get; set; } = true;

    /// <summary>How long a pump waits for the app to become idle.</summary>
    public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>Exceptions the app threw on the main loop (each also printed as [crash]).</summary>
    public List<Exception> Errors { get; } = new();

    public JalneTix.App? App { get; private set; }

    /// <summary>Set by q, end of input, or the app quitting.</summary>
    public bool Quit { get; internal set; }

    /// <summary>The page on top: the master after `menu`, else the detail; a navigation page's current page.</summary>
    public Page? CurrentPage
    {
        get
        {
            var page = App?.MainPage;
            if (page?.Navigation.ModalStack.LastOrDefault() is { } modal)
                page = modal;
            if (page is MasterDetailPage md)
                page = _showMaster ? md.Master : md.Detail;
            return page is NavigationPage nav ? nav.CurrentPage : page;
        }
    }

    public object? BindingContext => CurrentPage?.BindingContext;

    /// <summary>The current screen's text (rendered now).</summary>
    public string Screen => new Screen(CurrentPage).Text;

    /// <summary>Platform (once per process), dialogs, server, new App; pumps and prints the screen.</summary>
    public void Start()
    {
        Platform.Init();
        Current = this;
        Acr.UserDialogs.UserDialogs.Instance = new ConsoleDialogs(this);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_BASE_URL")))
        {
            _server = Api.ApiServer.Start("http://127.0.0.1:0");
            AppSettings.ApiBaseUrl = _server.Urls.First();
            Out.WriteLine($"[server] API stand-in listening on {AppSettings.ApiBaseUrl}");
        }
        OnLoop(() => App = new JalneTix.App());
        Out.Write(Screen);
    }

    /// <summary>Runs an action on the main loop, then pumps until idle; false if it gave up waiting.</summary>
    public bool OnLoop(Action action)
    {
        Current = this;
        Loop.Post(_ => action(), null);
        if (Loop.RunUntilIdle(IdleTimeout, TimeSpan.FromMilliseconds(50)))
            return true;
        Out.WriteLine($"[host] the app was still busy after {IdleTimeout.TotalSeconds:0} s; showing the screen as it is");
        return false;
    }

    /// <summary>Runs one command, pumps until idle, prints the screen and returns it.</summary>
    public string Do(string command)
    {
        command = command.Trim();
        var screen = new Screen(CurrentPage);
        var space = command.IndexOf(' ');
        var head = space < 0 ? command : command[..space];
        var rest = space < 0 ? null : command[(space + 1)..].Trim();
        if (command is "q" or "quit")
        {
            Quit = true;
            return screen.Text;
        }
        if (command is not ("" or "menu" or "back") && head != "notify" && !(int.TryParse(head, out var n) && n >= 1 && n <= screen.Items.Count))
        {
            Out.WriteLine(int.TryParse(head, out _) ? $"[host] no {head} on this screen" : Help);
            return screen.Text;
        }
        OnLoop(() =>
        {
            _showMaster = false;
            if (command == "menu")
            {
                if (App?.MainPage is MasterDetailPage md)
                    _showMaster = md.IsPresented = true;
                else
                    Out.WriteLine("[menu] this page has no menu");
            }
            else if (command == "back")
            {
                if (App?.MainPage?.SendBackButtonPressed() != true)
                    Out.WriteLine("[back] nothing to go back to");
            }
            else if (head == "notify")
                Notify(rest);
            else if (command != "")
                Act(screen.Items[int.Parse(head) - 1], rest);
        });
        var text = Screen;
        Out.Write(text);
        return text;
    }

    /// <summary>Reads commands until q or end of input.</summary>
    public void Run()
    {
        while (!Quit)
        {
            Out.Write("> ");
            var line = ReadLine();
            if (line is null)
                break;
            Do(line);
        }
    }

    internal string? ReadLine()
    {
        var line = _readLine();
        if (line is null)
            Quit = true;
        if (EchoInput)
            Out.WriteLine(line ?? "");
        return line;
    }

    /// <summary>The platform's push handler stores the notification; a tap on it opens the app again.</summary>
    private void Notify(string? type)
    {
        var realm = Realms.Realm.GetInstance();
        realm.Write(() => realm.Add(new JalneTix.Models.Notifications { Type = type }));
        App = new JalneTix.App();
    }

    private void Act(ScreenItem item, string? text)
    {
        var e = item.Element;
        if (e is VisualElement { IsEnabled: false })
            Out.WriteLine($"[host] {item.Number} is disabled");
        else if (text is not null)
            Type(e, text);
        else
            Tap(item, e);
    }

    private void Tap(ScreenItem item, Element e)
    {
        switch (e)
        {
            case Cell cell when item.List is { } list:
                if (item.Group >= 0)
                    list.NotifyRowTapped(item.Group, item.Index, cell);
                else
                    list.NotifyRowTapped(item.Index, cell);
                break;
            case ToolbarItem tool:
                ((IMenuItemController)tool).Activate();
                break;
            case Button or ImageButton:
                ((IButtonController)e).SendClicked();
                break;
            case Label label when Phone.Screen.IsTappable(label):
                foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(label);
                break;
            case Switch sw:
                sw.IsToggled = !sw.IsToggled;
                break;
            case InputView or Picker or DatePicker:
                var view = (VisualElement)e;
                view.SetValue(VisualElement.IsFocusedPropertyKey, true);
                view.SetValue(VisualElement.IsFocusedPropertyKey, false);
                if (view is Picker picker)
                    Out.WriteLine($"[picker] {string.Join("  ", picker.Items.Select((t, i) => $"{i + 1}) {t}"))}");
                break;
            default:
                Out.WriteLine($"[host] nothing to tap at {item.Number}");
                break;
        }
    }

    private void Type(Element e, string text)
    {
        switch (e)
        {
            case InputView input:
                input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text[..input.MaxLength] : text;
                break;
            case Picker picker:
                var index = picker.Items.ToList().FindIndex(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(text, out var number) && number >= 1 && number <= picker.Items.Count)
                    index = number - 1;
                if (index < 0)
                    Out.WriteLine($"[host] no item '{text}' in {picker.Title}; items: {string.Join(", ", picker.Items)}");
                else
                    picker.SelectedIndex = index;
                break;
            case DatePicker date:
                if (DateTime.TryParseExact(text, new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    date.Date = day;
                else
                    Out.WriteLine("[host] a date is dd/MM/yyyy");
                break;
            default:
                Out.WriteLine("[host] only an entry, a picker or a date takes text");
                break;
        }
    }

    /// <summary>Stops the in-process server, if this host started one.</summary>
    public void Dispose()
    {
        _server?.StopAsync().GetAwaiter().GetResult();
        (_server as IDisposable)?.Dispose();
        _server = null;
        if (Current == this)
            Current = null;
    }
}
