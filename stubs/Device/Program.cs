// Stands in for the phone: Android starting the app (MainApplication, MainActivity and their lifecycle on the main thread)
// and the user, who types one action a line on standard input: see Run for the commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Phone
{
    internal static class Program
    {
        private static bool s_Running = true;

        private static int Main(string[] args)
        {
            var at = Array.IndexOf(args, "--data");
            // Without --data each run gets a fresh, empty folder, so the app starts like a new
            // install, where a real phone keeps the app's data between launches.
            var data = Path.GetFullPath(at >= 0 && at + 1 < args.Length ? args[at + 1] : Path.Combine(Path.GetTempPath(), "evlatec-device-" + Guid.NewGuid().ToString("N")));
            // The app keeps its files under SpecialFolder.Personal: on Linux that is $HOME/Documents (empty while it does not exist),
            // so HOME becomes the data folder before anything reads it.
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Environment.SetEnvironmentVariable("HOME", data);
            foreach (var xdg in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_CACHE_HOME" })
                Environment.SetEnvironmentVariable(xdg, null);
            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != Path.Combine(data, "Documents"))
                throw new InvalidOperationException("SpecialFolder.Personal does not follow HOME");
            Console.WriteLine("data: " + Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine("CRASH: " + e.ExceptionObject);
            var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (File.Exists(manifest))
                ActivityThread.LoadManifest(manifest);
            Alerts.Init();

            // Android creates the application class that the manifest names. Here it is the first
            // non-abstract Application subclass in the app's assembly, with one named
            // MainApplication taken ahead of the rest, or none when there is no such class.
            var applicationType = typeof(global::MainActivity).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(Android.App.Application).IsAssignableFrom(t)).OrderBy(t => t.Name == "MainApplication" ? 0 : 1).FirstOrDefault();
            if (applicationType != null)
                ActivityThread.CreateApplication(applicationType);
            // Android opens the activity whose intent filter marks it as the launcher. Here
            // MainActivity is started by type, whatever the manifest declares.
            ActivityThread.Launch(typeof(global::MainActivity));
            Settle();
            Console.WriteLine("started " + ActivityThread.TopActivity?.GetType().Name);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Run(line);
            }
            Environment.Exit(0);
            return 0;
        }

        private static void Run(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string result;
            try
            {
                switch (verb)
                {
                    case "screen": result = OnUi(Screen.Render); break;
                    case "tap": result = OnUi(() => Touch.Tap(rest)); break;
                    case "type": result = OnUi(() => Touch.Type(rest)); break;
                    case "pick": result = OnUi(() => Touch.Pick(rest)); break;
                    case "back": result = OnUi(Touch.Back); break;
                    case "draw": result = OnUi(() => Touch.Draw(rest)); break;
                    case "pull": result = OnUi(() => Touch.Pull(rest)); break;
                    case "sleep": ActivityThread.MoveToBackground(); result = "app in background"; break;
                    case "resume":
                        // From the launcher: the running activity comes back, or a new one starts when the app was closed.
                        if (ActivityThread.Activities.Count == 0) ActivityThread.Launch(typeof(global::MainActivity));
                        else ActivityThread.MoveToForeground();
                        result = "app in foreground";
                        break;
                    case "gps":
                        var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        double lat = double.Parse(parts[0], CultureInfo.InvariantCulture), lon = double.Parse(parts[1], CultureInfo.InvariantCulture);
                        OnUi(() => { Plugin.Geolocator.CrossGeolocator.Current.SetPosition(lat, lon); return ""; });
                        result = "position " + lat.ToString(CultureInfo.InvariantCulture) + " " + lon.ToString(CultureInfo.InvariantCulture);
                        break;
                    case "activity":
                        // The phone's activity recognition: in-vehicle, on-bicycle, on-foot, still, unknown, tilting, walking, running.
                        var kind = typeof(Android.Gms.Location.DetectedActivity).GetField(rest.Replace("-", ""), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
                        if (kind == null) { result = "no activity " + rest; break; }
                        Android.Gms.Location.ActivityRecognitionClient.Detect((int)kind.GetValue(null));
                        result = "activity " + kind.Name;
                        break;
                    case "photo":
                        var path = Path.GetFullPath(rest);
                        if (!File.Exists(path)) { result = "no file " + path; break; }
                        Plugin.Media.CrossMedia.Current.SetNextPhoto(path);
                        result = "the camera will take " + path;
                        break;
                    case "scan": result = OnUi(() => ZXing.Net.Mobile.Forms.ZXingScannerPage.Scan(rest) ? "scanned " + rest : "no scanner is open"); break;
                    case "push":
                        var payload = JsonDocument.Parse(rest).RootElement.EnumerateObject()
                            .ToDictionary(p => p.Name, p => (object)(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText()));
                        // Firebase hands data messages to the app on a worker thread.
                        Task.Run(() => Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Deliver(payload)).GetAwaiter().GetResult();
                        result = "push delivered";
                        break;
                    case "network":
                        // Flight mode: off cuts the network, on gives it back (the machine's state).
                        if (rest != "on" && rest != "off") { result = "bad arguments for network: on or off"; break; }
                        Plugin.Connectivity.CrossConnectivity.Current.SetConnected(rest == "on" ? (bool?)null : false);
                        result = "network " + rest;
                        break;
                    case "notifications":
                        result = string.Join(Environment.NewLine, NotificationManager.Posted.Select((n, i) => (i + 1) + ". " + n.Notification.Title + " | " + n.Notification.Text + " (id " + n.Id + ")").DefaultIfEmpty("no notifications"));
                        break;
                    case "open-notification":
                        var posted = NotificationManager.Posted;
                        var number = int.Parse(rest);
                        if (number < 1 || number > posted.Count) { result = "no notification " + number; break; }
                        var id = posted[number - 1].Id;
                        OnUi(() => { NotificationManager.Open(id); return ""; });
                        result = "opened notification " + number;
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                        result = "waited " + rest + " s";
                        break;
                    default:
                        result = "unknown command " + verb + " (screen, tap, type, pick, draw, pull, back, sleep, resume, gps, activity, photo, network, push, notifications, open-notification, wait, quit)";
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is JsonException)
            {
                result = "bad arguments for " + verb + ": " + e.Message;
            }
            catch (Exception e)
            {
                // What the app throws on the main thread ends it, as on Android.
                Console.WriteLine("CRASH: " + e);
                Environment.Exit(1);
                return;
            }
            Console.WriteLine(result);
            Settle();
            foreach (var toast in Alerts.NewToasts())
                Console.WriteLine("toast: " + toast);
            if (s_Running != (s_Running = ActivityThread.Activities.Count > 0))
                Console.WriteLine(s_Running ? "app started" : "app closed");
        }

        /// <summary>Runs on the app's main thread and waits for it; an app that keeps that thread busy is not responding.</summary>
        private static T OnUi<T>(Func<T> func)
        {
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                // Android reports an app as not responding once input goes unhandled for about 5
                // s. Here the wait is 30 s, and the TimeoutException skips the argument catch in
                // Run and reaches the general one, which ends the process.
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("the app is not responding (main thread busy for 30 s)");
            }
            error?.Throw();
            return result;
        }

        /// <summary>Lets the app's pending work (awaits, posts, timers) run until the screen stays the same for 500 ms, at most 5 s.</summary>
        private static void Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            var stableSince = 0L;
            while (clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(100);
                var now = OnUi(Screen.Snapshot) + NotificationManager.Posted.Count + Android.Widget.Toast.Shown.Count;
                if (now != last) { last = now; stableSince = clock.ElapsedMilliseconds; }
                else if (clock.ElapsedMilliseconds - stableSince >= 500) return;
            }
        }
    }
}
