// Stand-in of the phone: the Xamarin.Forms platform services (one UI-thread dispatcher for
// BeginInvokeOnMainThread, timers and await continuations), page appearing/disappearing, alerts
// and action sheets, the web view's engine, and the user's input, one line at a time.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XLabs.Forms.Controls;

namespace Dallato.Phone;

public static class Phone
{
    static readonly BlockingCollection<Action> queue = new();
    static readonly ManualResetEventSlim idle = new();
    static bool lineHandled;
    static readonly HttpClient http = new();
    static Thread uiThread;
    static TaskCompletionSource<string> pendingAnswer;
    static List<Page> visible = new();

    /// <summary>Handles "push &lt;json&gt;" lines: the push service delivers the custom content.</summary>
    public static event Action<string> PushReceived;

    public static void Print(string line) => Console.WriteLine(line);

    public static void Post(Action action) => queue.Add(action);

    public static void Init()
    {
        Device.PlatformServices = new PlatformServices();
        DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        HybridWebView.LoadRequested += (s, e) => Post(() => Load((HybridWebView)s));
        HybridWebView.JavaScriptRequested += (s, e) => Print(e.Script != null ? "js: <injected script>"
            : $"js: {e.Function}({string.Join(", ", (e.Parameters ?? new object[0]).Select(p => JsonConvert.SerializeObject(p)))})");
        MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, async (page, args) =>
        {
            // Each alert is printed and answered by the user's next input line, where a phone
            // shows buttons; the result is true only when that line equals the accept text, and
            // any other line counts as cancel.
            Print($"alert: {args.Title} | {args.Message} | {string.Join(" / ", new[] { args.Accept, args.Cancel }.Where(b => b != null))}");
            var answer = await Ask();
            args.SetResult(args.Accept != null && answer == args.Accept);
        });
        MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, async (page, args) =>
        {
            var buttons = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToList();
            Print($"sheet: {args.Title} | {string.Join(" / ", buttons)}");
            var answer = await Ask();
            // The typed line is compared with each button's trimmed text, and an unmatched line
            // gives the cancel text, which may be null.
            args.SetResult(buttons.FirstOrDefault(b => b.Trim() == answer) ?? args.Cancel);
        });
    }

    /// <summary>Waits for the user's next line as the answer to a dialog, picker or camera.</summary>
    public static Task<string> Ask()
    {
        pendingAnswer = new TaskCompletionSource<string>();
        return pendingAnswer.Task;
    }

    /// <summary>Runs the UI thread on the calling thread: start, then every line of input, until the input ends.</summary>
    public static void Run(TextReader input, Action start)
    {
        uiThread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(new UiContext());
        Post(start);
        new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var text = line.Trim();
                // Like a person, the next line waits until the screen has settled: this line is
                // handled, nothing more is queued and no animation runs.
                idle.Reset();
                Post(() =>
                {
                    lineHandled = true;
                    Handle(text);
                });
                idle.Wait();
            }
            queue.CompleteAdding();
        }) { IsBackground = true }.Start();
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Print("error: " + ex.Message);
            }
            Reconcile();
            if (lineHandled && queue.Count == 0 && !PhoneTicker.Running)
            {
                lineHandled = false;
                idle.Set();
            }
        }
    }

    class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    static void Handle(string line)
    {
        if (line.Length == 0)
            return;
        if (pendingAnswer != null)
        {
            var answer = pendingAnswer;
            pendingAnswer = null;
            answer.SetResult(line);
            return;
        }
        var space = line.IndexOf(' ');
        var word = space < 0 ? line : line.Substring(0, space);
        var rest = space < 0 ? "" : line.Substring(space + 1);
        switch (word)
        {
            case "tap":
                if (!Tap(rest))
                    Print("nothing to tap: " + rest);
                break;
            case "type":
                var field = Views().OfType<InputView>().FirstOrDefault();
                if (field == null)
                    Print("no text field");
                else
                    field.Text = rest;
                break;
            case "swipe":
                var web = WebViews().FirstOrDefault();
                if (rest == "left")
                    web?.OnLeftSwipe();
                else
                    web?.OnRightSwipe();
                break;
            case "back":
                var top = TopPage();
                if (top != null && !top.SendBackButtonPressed())
                {
                    var navigation = Application.Current.MainPage.Navigation;
                    if (navigation.ModalStack.Count > 0)
                        navigation.PopModalAsync();
                    else if (navigation.NavigationStack.Count > 1)
                        navigation.PopAsync();
                }
                break;
            case "push":
                PushReceived?.Invoke(rest);
                break;
            case "show":
                Print("top: " + TopPage()?.GetType().Name);
                foreach (var text in Views().Select(Text).Where(t => !string.IsNullOrEmpty(t)))
                    Print("  " + text);
                break;
            default:
                var view = WebViews().FirstOrDefault(w => w.TryCallback(word, rest));
                if (view == null)
                    Print("no callback: " + word);
                break;
        }
    }

    #region pages and views
    public static Page TopPage()
    {
        var main = Application.Current?.MainPage;
        if (main == null)
            return null;
        var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
        while (page is NavigationPage navigation)
            page = navigation.CurrentPage;
        return page;
    }

    /// <summary>The top page and the pages shown inside it.</summary>
    static List<Page> VisiblePages()
    {
        var pages = new List<Page>();
        var top = TopPage();
        if (top != null)
            Collect(top, pages);
        return pages;
    }

    static void Collect(Page page, List<Page> pages)
    {
        pages.Add(page);
        foreach (var element in Descendants(page))
            if (element is Page inner && !pages.Contains(inner))
                Collect(inner, pages);
    }

    static IEnumerable<Element> Descendants(Element element)
    {
        var children = ((IElementController)element).LogicalChildren.ToList();
        var content = element.GetType().GetProperty("Content")?.GetValue(element);
        if (content is Page page && !(element is ContentPage))
            children.Add(page);
        foreach (var child in children)
        {
            yield return child;
            if (!(child is Page))
                foreach (var inner in Descendants(child))
                    yield return inner;
        }
    }

    static IEnumerable<Element> Views() => VisiblePages().SelectMany(p => Descendants(p).Where(e => !(e is Page)))
        .Where(e => !(e is VisualElement v) || v.IsVisible);

    static IEnumerable<HybridWebView> WebViews() => Views().OfType<HybridWebView>().Reverse();

    static string Text(Element element)
    {
        var icon = element.GetType().GetProperty("Icon")?.GetValue(element);
        var text = element switch
        {
            Button b => b.Text,
            Label l => l.Text,
            InputView i => i.GetType().GetProperty("Text")?.GetValue(i) as string,
            _ => null
        };
        return icon != null && element is Label ? icon.ToString() : text;
    }

    static bool Tap(string text)
    {
        foreach (var element in Views().Where(e => Text(e) == text).ToList())
            for (var current = element; current != null && !(current is Page); current = current.Parent)
            {
                if (current is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return true;
                }
                var tap = (current as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)current);
                    return true;
                }
            }
        return false;
    }

    /// <summary>What a phone's renderers do: pages that come into view appear, pages that leave disappear.</summary>
    static void Reconcile()
    {
        var now = VisiblePages();
        foreach (var page in visible.Except(now).ToList())
            page.SendDisappearing();
        foreach (var page in now.Except(visible).ToList())
        {
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
        visible = now;
    }
    #endregion

    static async void Load(HybridWebView view)
    {
        var uri = view.Uri;
        if (uri == null)
            return;
        bool found;
        if (uri.IsFile)
            found = File.Exists(uri.LocalPath);
        else
        {
            try
            {
                found = (await http.GetAsync(uri)).IsSuccessStatusCode;
            }
            catch (HttpRequestException)
            {
                found = false;
            }
        }
        if (!found)
        {
            Print("page not found: " + uri);
            return;
        }
        Print("page: " + uri);
        view.OnLoadFinished();
        view.TryCallback("document_loaded", "");
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != uiThread;
        /// <summary>
        /// Always reports Android and the light theme, whatever the host is; a real platform
        /// service reports the device and the user's setting.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Post(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every name gives Color.Default, whereas the Android platform looks the name up among its
        /// system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro or NamedSize.Caption => 10,
            NamedSize.Small => 12,
            NamedSize.Large or NamedSize.Title => 20,
            _ => 14
        };
        /// <summary>
        /// Every view measures 100 by 20 under any constraints, where a renderer measures the
        /// native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws, where the Xamarin.Forms platforms return the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only prints the address; a phone would hand it to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Print("open: " + uri);
        /// <summary>
        /// Closes the action queue instead of the app, so Run's loop ends once the actions already
        /// queued have run.
        /// </summary>
        public void QuitApplication() => queue.CompleteAdding();
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }
    }

    /// <summary>
    /// Fires every 16 ms from a thread timer through the UI queue, not from the display's frame
    /// callbacks; the static Running flag keeps Run from releasing the next input line while an
    /// animation is going on.
    /// </summary>
    class PhoneTicker : Ticker
    {
        public static bool Running;
        Timer timer;

        protected override void EnableTimer()
        {
            Running = true;
            timer = new Timer(_ => Post(() => SendSignals()), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            Running = false;
            timer?.Dispose();
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so the system styles a platform provides are missing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
