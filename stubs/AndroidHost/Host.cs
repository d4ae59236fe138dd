// Stand-in for the Android host (SplashActivity + MainActivity): sets up Forms off-device, starts the app and runs
// typed commands against the text screen. Public so tests can boot the app through it in a temp data folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelviVo.AndroidHost
{
    public partial class Host
    {
        /// <summary>The host last started; the platform service stand-ins show their dialogs on it.</summary>
        public static Host Current;
        static readonly object Gate = new object();

        public readonly string DataDir;
        public readonly AndroidPlatform Platform = new AndroidPlatform();
        public readonly TextScreen Text = new TextScreen();
        public bool Closed;

        /// <summary>How long `wait` may take at most (setting TELVIVO_WAIT, seconds).</summary>
        static readonly int WaitLimit = 1000 * int.Parse(Environment.GetEnvironmentVariable("TELVIVO_WAIT") ?? "30");

        Host(string dataDir) => DataDir = dataDir;

        /// <summary>
        /// Forms' platform hooks as Forms.Init sets them on the phone, then the app made and started as
        /// FormsAppCompatActivity.LoadApplication and OnStart do.
        /// </summary>
        public static Host Start(string dataDir, Func<Application> createApp)
        {
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            var host = Current = new Host(dataDir);
            _idleWorkers = Enumerable.Range(0, 5).Min(i => { Thread.Sleep(20); return BusyWorkers(); });
            Device.PlatformServices = host.Platform;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore(dataDir));

            // Page.DisplayAlert and DisplayActionSheet reach the platform through these messages.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Gate, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (page, args) => host.Show(new Dialog
            {
                Kind = "alert",
                Title = args.Title,
                Message = args.Message,
                Buttons = new[] { args.Cancel, args.Accept }.Where(b => b != null).ToArray(),
                Answer = i => args.SetResult(args.Accept != null && i == 1)
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? new string[0]).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray();
                host.Show(new Dialog { Kind = "actionsheet", Title = args.Title, Buttons = buttons, Answer = i => args.SetResult(i < 0 ? null : buttons[i]) });
            });

            host.Platform.AfterEach = host.Text.TrackPages;
            host.Platform.Invoke(() =>
            {
                var app = createApp();
                app.SendStart();
                host.Text.TrackPages();
                return app;
            });
            host.Settle(100, 3000, false);
            return host;
        }

        /// <summary>The current screen, after queued work has run.</summary>
        public string Screen()
        {
            Settle(100, 3000, false);
            return Platform.Invoke(Text.Render);
        }

        /// <summary>Runs one command (type, tap, pick, back, show, wait, network, quit) and returns the screen after it.</summary>
        public string Run(string command)
        {
            var verb = command.Trim().Split(' ')[0];
            if (verb == "quit")
            {
                Close();
                return "";
            }
            if (verb == "wait")
                Settle(700, WaitLimit, true);
            if (verb == "wait" || verb == "show")
                return Screen();
            if (verb == "network")
            {
                // The phone's network switch: the connectivity broadcast tells the app (network on|off).
                Connectivity.Change(command.Trim().EndsWith(" on"));
                return Screen();
            }
            var error = Platform.Invoke(() => Text.Execute(command));
            return (error == null ? "" : error + Environment.NewLine) + Screen();
        }

        /// <summary>Shows a dialog on the screen (from any thread).</summary>
        public void Show(Dialog dialog) => Platform.Invoke(() => { Text.Show(dialog); return 0; });

        public void Hide(Dialog dialog) => Platform.Invoke(() => { Text.Remove(dialog); return 0; });

        /// <summary>A line shown once under the next screen (a browser opened, the app closed ...).</summary>
        public void Note(string note) => Platform.Invoke(() => { Text.Notes.Add(note); return 0; });

        /// <summary>The app leaves the screen: it is sent to sleep (Properties saved) unless the process is killed.</summary>
        public void Close(bool sleep = true)
        {
            if (Closed)
                return;
            Closed = true;
            if (sleep)
                Platform.Invoke(() => { Application.Current?.SendSleep(); return 0; });
            Note("app closed");
        }

        /// <summary>Pool threads busy before the app runs (a test runner's own), which settling leaves out.</summary>
        static int _idleWorkers;

        static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }

        /// <summary>
        /// Lets the main thread and background tasks run until nothing has happened for quietMs (and, if
        /// asked, no loading dialog shows), or until maxMs.
        /// </summary>
        void Settle(int quietMs, int maxMs, bool untilLoaded)
        {
            var clock = Stopwatch.StartNew();
            long quietSince = 0, last = -1;
            while (clock.ElapsedMilliseconds < maxMs)
            {
                Thread.Sleep(20);
                long now = Platform.Ran;
                bool busy = now != last || Platform.Pending > 0 || ThreadPool.PendingWorkItemCount > 0
                    || BusyWorkers() > _idleWorkers || untilLoaded && Text.Loading;
                last = now;
                if (busy)
                    quietSince = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - quietSince >= quietMs)
                    return;
            }
        }
    }
}
