// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android, not served here).
// Its renderer is a text screen: it prints the tabs and the page on show, prints each alert and
// answers it, and takes the user's touches as lines of text. Not the real platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            // Sets only the platform services and system resources, whereas the real Forms.Init
            // also fills Device.Info and registers the Android renderers.
            Device.PlatformServices = new Platform.Android.PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Hands the application to the text screen, whereas the real LoadApplication builds
        /// Android views for its MainPage.
        /// </summary>
        protected void LoadApplication(Application application) => Screen.Load(application);
    }

    /// <summary>
    /// The main thread and its queue: what is posted runs there alone and in turn, and async work
    /// started there comes back there. Hub events and the user's touches both reach the pages here.
    /// </summary>
    public sealed class MainLooper : SynchronizationContext
    {
        static readonly MainLooper Looper = new MainLooper();
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly Thread MainThread = new Thread(Loop) { IsBackground = true, Name = "main" };

        static MainLooper() => MainThread.Start();

        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        static void Loop()
        {
            SetSynchronizationContext(Looper);
            foreach (var action in Queue.GetConsumingEnumerable())
                action();
        }

        public static void BeginInvoke(Action action) => Queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            using var done = new ManualResetEventSlim();
            BeginInvoke(() => { try { action(); } finally { done.Set(); } });
            done.Wait();
        }

        public override void Post(SendOrPostCallback d, object state) => BeginInvoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainLooper.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light in this stub, whereas on Android the platform follows the system's dark
        /// mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLooper.BeginInvoke(action);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Gives a fixed 14 for every NamedSize, whereas Android gives each named size its own font
        /// size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        /// <summary>
        /// From here down each service throws in this stub, whereas on Android the platform
        /// measures native views, runs timers and tickers, computes hashes, fetches streams, opens
        /// isolated storage and launches URIs.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Gives an empty dictionary, whereas the Android platform supplies the device styles, such
        /// as the title and body text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class Screen
    {
        const string Touches = "touches: tab N | type NAME TEXT | tap NAME-OR-TEXT | pick NAME N | show | quit";
        static readonly object AlertSubscriber = new object();
        static Page shown;

        static Page Visible => Application.Current.MainPage is TabbedPage tabs ? tabs.CurrentPage : Application.Current.MainPage;

        internal static void Load(Application application)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[{alert.Title}] {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                // Answers at once without waiting for the user: the result is true whenever an
                // accept button exists, so every two-button alert counts as accepted. Android's
                // dialog instead waits for the user's tap.
                alert.SetResult(alert.Accept != null);
            });
            // Every page gets its renderer, as the tabs' pager keeps them all, so their alerts show.
            application.MainPage.IsPlatformEnabled = true;
            application.MainPage.DescendantAdded += (sender, e) => { if (e.Element is Page page) page.IsPlatformEnabled = true; };
            if (application.MainPage is TabbedPage tabs)
            {
                foreach (var page in tabs.Children)
                    page.IsPlatformEnabled = true;
                tabs.CurrentPageChanged += (sender, e) => Appear();
            }
            shown = null;
            Appear();
            Show();
        }

        static void Appear()
        {
            var page = Visible;
            if (page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            page?.SendAppearing();
        }

        public static void Show()
        {
            if (Application.Current.MainPage is TabbedPage tabs)
                Console.WriteLine("tabs: " + string.Join(" | ", tabs.Children.Select((p, i) => p == tabs.CurrentPage ? $"[{i} {p.Title}]" : $"{i} {p.Title}")));
            var page = Visible;
            if (page == null)
                return;
            Console.WriteLine($"--- {page.Title} ---");
            var names = Names(page);
            foreach (var view in Views(page))
            {
                string name = names.FirstOrDefault(n => n.Value == view).Key is string key ? " " + key : "";
                string state = view.IsEnabled ? "" : " (disabled)";
                Console.WriteLine(view switch
                {
                    Label label => $"  label{name}: {label.Text}",
                    Entry entry => $"  entry{name}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}{state}",
                    Button button => $"  button{name} [{button.Text}]{state}",
                    Picker picker => $"  picker{name} {picker.Title}{state}: " + string.Join(", ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"({i} {item})" : $"{i} {item}")),
                    _ => $"  {view.GetType().Name}{name}",
                });
            }
        }

        /// <summary>Reads the user's touches, one a line, until quit or the end of input.</summary>
        public static void ReadTouches(TextReader input)
        {
            Console.WriteLine(Touches);
            string line;
            while ((line = input.ReadLine()?.Trim()) != null && line != "quit")
                Touch(line);
        }

        /// <summary>Does one touch on the main thread, then shows the screen.</summary>
        public static void Touch(string line) => MainLooper.Run(() => Do(line));

        static void Do(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.FirstOrDefault(), argument = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1) : "";
            string target = command == "tap" ? argument : words.ElementAtOrDefault(1);
            var view = target == null ? null : Find(target);
            if (view != null && !view.IsEnabled)
            {
                Console.WriteLine($"{target} is disabled");
                return;
            }
            switch (command)
            {
                case "tab" when Application.Current.MainPage is TabbedPage tabs && int.TryParse(argument, out int tab) && tab >= 0 && tab < tabs.Children.Count:
                    tabs.CurrentPage = tabs.Children[tab];
                    break;
                case "type" when view is Entry entry:
                    entry.Text = "";
                    // The text is set directly, so unlike the Android renderer nothing here
                    // enforces the entry's MaxLength; the characters are added one at a time, as
                    // keystrokes would add them.
                    foreach (char c in words.Length > 2 ? words[2] : "")
                        entry.Text += c;
                    break;
                case "tap" when view is Button button:
                    button.SendClicked();
                    break;
                case "pick" when view is Picker picker && words.Length > 2 && int.TryParse(words[2], out int index) && index >= -1 && index < picker.Items.Count:
                    picker.SelectedIndex = index;
                    break;
                case "show":
                    break;
                default:
                    Console.WriteLine(Touches);
                    return;
            }
            Show();
        }

        static View Find(string nameOrText)
        {
            var page = Visible;
            return page == null ? null : Names(page).GetValueOrDefault(nameOrText)
                ?? Views(page).OfType<Button>().FirstOrDefault(b => b.Text == nameOrText);
        }

        /// <summary>The page's views by their x:Name, from the fields that XAML generates.</summary>
        static Dictionary<string, View> Names(Page page) =>
            page.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => typeof(View).IsAssignableFrom(f.FieldType) && f.GetValue(page) != null)
                .ToDictionary(f => f.Name, f => (View)f.GetValue(page));

        static IEnumerable<View> Views(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child is Layout)
                    foreach (var view in Views(child))
                        yield return view;
                else if (child is View view)
                    yield return view;
            }
        }
    }
}
