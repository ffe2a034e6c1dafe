// Stands in for Mono.Android's Android.App: component attributes, Application, Activity, Service, IntentService,
// notifications and PendingIntent. ActivityThread is the process side of Android that creates and drives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string DataScheme { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The process's application object (a plain one until the device creates the app's own).</summary>
        public static Context Context => ActivityThread.Application;

        public virtual void OnCreate() { }
    }

    internal enum LifecycleState { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

    public class Activity : ContextWrapper
    {
        internal LifecycleState State;

        public Intent Intent { get; set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Application Application => ActivityThread.Application;
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => State == LifecycleState.Destroyed;

        /// <summary>
        /// SetTheme does nothing in this stub, while Android applies the given theme resource to
        /// the activity.
        /// </summary>
        public virtual void SetTheme(int resid) { }
        public virtual void Finish() => ActivityThread.Finish(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal void PerformCreate(Bundle b) { State = LifecycleState.Created; OnCreate(b); }
        internal void PerformStart() { if (State == LifecycleState.Stopped) OnRestart(); State = LifecycleState.Started; OnStart(); }
        internal void PerformResume() { if (State == LifecycleState.Created || State == LifecycleState.Stopped) PerformStart(); if (State != LifecycleState.Resumed) { State = LifecycleState.Resumed; OnResume(); } }
        internal void PerformPause() { if (State == LifecycleState.Resumed) { State = LifecycleState.Paused; OnPause(); } }
        internal void PerformStop() { PerformPause(); if (State == LifecycleState.Paused || State == LifecycleState.Started || State == LifecycleState.Created) { State = LifecycleState.Stopped; OnStop(); } }
        internal void PerformDestroy() { PerformStop(); State = LifecycleState.Destroyed; OnDestroy(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    public abstract class Service : ContextWrapper
    {
        internal int? ForegroundId;

        public Application Application => ActivityThread.Application;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }

        public void StartForeground(int id, Notification notification)
        {
            notification.Flags |= NotificationFlags.ForegroundService;
            ForegroundId = id;
            NotificationManager.Instance.Notify(id, notification);
        }

        /// <summary>
        /// When the notification is kept, its ForegroundService flag stays set in this stub, so
        /// CancelAll still spares it. Android strips that flag, so the notification can then be
        /// removed like any other.
        /// </summary>
        public void StopForeground(bool removeNotification)
        {
            if (ForegroundId is int id && removeNotification)
                NotificationManager.Instance.Cancel(id);
            ForegroundId = null;
        }

        public void StopSelf() => ActivityThread.StopService(GetType());
    }

    /// <summary>Handles each start intent on one worker thread, in order, and stops itself when the queue is empty.</summary>
    public abstract class IntentService : Service
    {
        private readonly Queue<Intent> m_Queue = new Queue<Intent>();
        private bool m_Working;

        protected IntentService() { }
        /// <summary>
        /// The name is ignored in this stub, which names the worker thread after the class;
        /// Android's IntentService uses the name for its worker thread.
        /// </summary>
        protected IntentService(string name) { }

        protected abstract void OnHandleIntent(Intent intent);
        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (m_Queue)
            {
                m_Queue.Enqueue(intent);
                if (m_Working)
                    return StartCommandResult.NotSticky;
                m_Working = true;
            }
            new Thread(Work) { IsBackground = true, Name = GetType().Name }.Start();
            return StartCommandResult.NotSticky;
        }

        private void Work()
        {
            while (true)
            {
                Intent next;
                lock (m_Queue)
                {
                    if (m_Queue.Count == 0) { m_Working = false; break; }
                    next = m_Queue.Dequeue();
                }
                OnHandleIntent(next);
            }
            Looper.MainLooper.Invoke(() => { lock (m_Queue) if (!m_Working && m_Queue.Count == 0) StopSelf(); });
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    [Flags] public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }
    [Flags] public enum NotificationFlags { OngoingEvent = 2, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32, ForegroundService = 64, GroupSummary = 512 }
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000, Mutable = 0x2000000 }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; set; }
        public NotificationFlags Flags { get; set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification m_Notification = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { m_Notification.ChannelId = channelId; }

            public Builder SetContentIntent(PendingIntent intent) { m_Notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { m_Notification.Title = title; return this; }
            public Builder SetContentText(string text) { m_Notification.Text = text; return this; }
            public Builder SetGroupSummary(bool isGroupSummary) => SetFlag(NotificationFlags.GroupSummary, isGroupSummary);
            public Builder SetOngoing(bool ongoing) => SetFlag(NotificationFlags.OngoingEvent, ongoing);
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => SetFlag(NotificationFlags.OnlyAlertOnce, onlyAlertOnce);
            /// <summary>
            /// SetDefaults, SetGroup and SetSmallIcon keep nothing in this stub, while Android's
            /// builder stores them on the built notification.
            /// </summary>
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetGroup(string groupKey) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Notification Build() => (Notification)m_Notification.MemberwiseClone();

            private Builder SetFlag(NotificationFlags flag, bool on)
            {
                m_Notification.Flags = on ? m_Notification.Flags | flag : m_Notification.Flags & ~flag;
                return this;
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The name and importance are dropped in this stub, while Android's channel keeps them and
        /// shows the name to the user in the app's notification settings.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        /// <summary>
        /// SetShowBadge and SetSound do nothing in this stub; Android stores both settings on the
        /// channel.
        /// </summary>
        public void SetShowBadge(bool showBadge) { }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
    }

    /// <summary>A posted notification as the status bar holds it.</summary>
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(int id, Notification notification) { Id = id; Notification = notification; }
        public int Id { get; }
        public Notification Notification { get; }
    }

    /// <summary>The status bar of the phone: Posted lists what is shown, Open taps one.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        private static readonly List<StatusBarNotification> s_Posted = new List<StatusBarNotification>();
        private static readonly Dictionary<string, NotificationChannel> s_Channels = new Dictionary<string, NotificationChannel>();

        private NotificationManager() { }

        public static IReadOnlyList<StatusBarNotification> Posted { get { lock (s_Posted) return s_Posted.ToArray(); } }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (s_Posted)
                if (!s_Channels.ContainsKey(channel.Id))
                    s_Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            lock (s_Posted)
            {
                // From Android 8 a notification without a created channel is not shown.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O && (notification.ChannelId == null || !s_Channels.ContainsKey(notification.ChannelId)))
                    return;
                var index = s_Posted.FindIndex(n => n.Id == id);
                if (index >= 0) s_Posted[index] = new StatusBarNotification(id, notification);
                else s_Posted.Add(new StatusBarNotification(id, notification));
            }
        }

        public void Cancel(int id) { lock (s_Posted) s_Posted.RemoveAll(n => n.Id == id); }

        /// <summary>Removes all but the notifications of running foreground services.</summary>
        public void CancelAll() { lock (s_Posted) s_Posted.RemoveAll(n => !n.Notification.Flags.HasFlag(NotificationFlags.ForegroundService)); }

        /// <summary>The user taps notification <paramref name="id"/>: its content intent is sent and an AutoCancel one goes away.</summary>
        public static void Open(int id)
        {
            var posted = Posted.FirstOrDefault(n => n.Id == id) ?? throw new ArgumentException($"No notification {id}");
            posted.Notification.ContentIntent?.Send();
            if (posted.Notification.Flags.HasFlag(NotificationFlags.AutoCancel))
                Instance.Cancel(id);
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private enum Kind { Activity, Service }
        private static readonly List<PendingIntent> s_Active = new List<PendingIntent>();
        private readonly Kind m_Kind;
        private readonly int m_RequestCode;
        private PendingIntentFlags m_Flags;
        private bool m_Cancelled;

        public class CanceledException : Android.Util.AndroidException
        {
            public CanceledException() : base("PendingIntent was canceled") { }
        }

        private PendingIntent(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags) { m_Kind = kind; m_RequestCode = requestCode; Intent = intent; m_Flags = flags; }

        /// <summary>The intent this sends (a copy of the one given when it was created or last updated).</summary>
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Activity, requestCode, intent, flags);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Service, requestCode, intent, flags);

        // Android hands back the existing PendingIntent for an equal intent (extras not compared) and request code.
        private static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (s_Active)
            {
                var existing = s_Active.Find(p => p.m_Kind == kind && p.m_RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
                    existing.Cancel();
                else if (existing != null)
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                        existing.Intent = new Intent(intent);
                    return existing;
                }
                if (flags.HasFlag(PendingIntentFlags.NoCreate))
                    return null;
                var created = new PendingIntent(kind, requestCode, new Intent(intent), flags);
                s_Active.Add(created);
                return created;
            }
        }

        public void Cancel() { lock (s_Active) { m_Cancelled = true; s_Active.Remove(this); } }

        public void Send() => Send(null);

        /// <summary>Sends the intent, with the extras of <paramref name="fillIn"/> added, as the app that created it.</summary>
        public void Send(Intent fillIn)
        {
            Intent intent;
            lock (s_Active)
            {
                if (m_Cancelled)
                    throw new CanceledException();
                intent = new Intent(Intent);
                if (m_Flags.HasFlag(PendingIntentFlags.OneShot))
                    Cancel();
            }
            // Only the fill-in's extras are added in this stub. Android's Intent.fillIn can also
            // supply the action, data, categories and other fields that the stored intent leaves
            // empty.
            if (fillIn?.Extras != null)
                intent.PutExtras(fillIn.Extras);
            switch (m_Kind)
            {
                case Kind.Activity: ActivityThread.StartActivity(intent.AddFlags(ActivityFlags.NewTask)); break;
                case Kind.Service: ActivityThread.StartService(intent); break;
            }
        }
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// The process side of Android: creates the application, activities, services and receivers, runs their
    /// lifecycle on the main looper and delivers intents to them. The device program drives the phone through it.
    /// </summary>
    public static class ActivityThread
    {
        private static readonly object s_Lock = new object();
        private static readonly List<Activity> s_Activities = new List<Activity>();
        private static readonly List<ServiceRecord> s_Services = new List<ServiceRecord>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> s_Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static Application s_Application;
        private static int s_StartId;
        private static bool s_Foreground = true;

        private sealed class ServiceRecord { public Type Type; public Service Service; }

        public static string PackageName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name;
        public static string VersionName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        public static Application Application
        {
            get { lock (s_Lock) return s_Application ??= new Application(); }
        }

        public static Activity TopActivity { get { lock (s_Lock) return s_Activities.LastOrDefault(); } }
        public static IReadOnlyList<Activity> Activities { get { lock (s_Lock) return s_Activities.ToArray(); } }
        public static IReadOnlyList<Service> Services { get { lock (s_Lock) return s_Services.Where(r => r.Service != null).Select(r => r.Service).ToArray(); } }
        public static bool InForeground => s_Foreground;

        /// <summary>Reads package and versionName from an AndroidManifest.xml.</summary>
        public static void LoadManifest(string path)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(path).Root;
            PackageName = (string)manifest.Attribute("package") ?? PackageName;
            VersionName = (string)manifest.Attribute(android + "versionName") ?? VersionName;
        }

        /// <summary>Starts the process: creates the app's Application subclass and calls its OnCreate on the main thread.</summary>
        public static Application CreateApplication(Type applicationType) => Looper.MainLooper.Invoke(() =>
        {
            var ctor = applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            var app = ctor != null ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : (Application)Activator.CreateInstance(applicationType, true);
            lock (s_Lock) s_Application = app;
            app.OnCreate();
            return app;
        });

        /// <summary>The user taps the launcher icon: starts the activity, or brings the app's running task forward, and waits until it is resumed.</summary>
        public static Activity Launch(Type activityType)
        {
            if (Activities.Count > 0)
            {
                MoveToForeground();
                return TopActivity;
            }
            StartActivity(new Intent(Application, activityType).SetAction(Intent.ActionMain).SetFlags(ActivityFlags.NewTask));
            Flush();
            return TopActivity;
        }

        /// <summary>Waits until the main thread has run everything posted to it so far.</summary>
        public static void Flush() => Looper.MainLooper.Invoke(() => { });

        /// <summary>The user presses Back.</summary>
        public static void Back() { Looper.MainLooper.Invoke(() => TopActivity?.OnBackPressed()); Flush(); }

        /// <summary>The user leaves the app (home button, screen off): the top activity is paused and stopped.</summary>
        public static void MoveToBackground() => Looper.MainLooper.Invoke(() => { s_Foreground = false; TopActivity?.PerformStop(); });

        /// <summary>The user returns to the app: the top activity is restarted and resumed.</summary>
        public static void MoveToForeground() => Looper.MainLooper.Invoke(() => { s_Foreground = true; TopActivity?.PerformResume(); });

        internal static Type ResolveActivityType(Intent intent)
        {
            if (intent.Component != null)
                return typeof(Activity).IsAssignableFrom(intent.Component.Type) ? intent.Component.Type : null;
            if (intent.Package != null && intent.Package != PackageName)
                return null;
            return ComponentTypes(typeof(Activity)).FirstOrDefault(t => Matches(t, intent));
        }

        internal static void StartActivity(Intent intent)
        {
            var type = ResolveActivityType(intent);
            if (type == null)
            {
                if (intent.Component != null || intent.Package != null)
                    throw new ActivityNotFoundException($"No Activity found to handle {intent}");
                // An activity outside this app (settings screen, browser, maps ...): nothing of it shows here.
                return;
            }
            Looper.MainLooper.Post(() => LaunchActivity(type, intent));
        }

        private static void LaunchActivity(Type type, Intent intent)
        {
            var singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop;
            s_Foreground = true;
            var existing = intent.Flags.HasFlag(ActivityFlags.ClearTop) ? Activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing) : null;
            if (existing != null)
            {
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse())
                    Destroy(above);
                if (!singleTop)
                    Destroy(existing);
            }
            var top = TopActivity;
            if (singleTop && top?.GetType() == type)
            {
                top.PerformPause();
                top.PerformNewIntent(intent);
                top.PerformResume();
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            top?.PerformPause();
            lock (s_Lock) s_Activities.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
                activity.PerformResume();
            top?.PerformStop();
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Looper.MainLooper.Post(() =>
            {
                if (activity.IsDestroyed)
                    return;
                activity.PerformPause();
                var below = Activities.TakeWhile(a => a != activity).LastOrDefault();
                if (TopActivity == activity && below != null && s_Foreground)
                    below.PerformResume();
                Destroy(activity);
            });
        }

        private static void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            activity.PerformDestroy();
            lock (s_Lock) s_Activities.Remove(activity);
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.Component?.Type ?? throw new Java.Lang.IllegalArgumentException($"Service Intent must be explicit: {intent}");
            ServiceRecord record;
            int startId;
            lock (s_Lock)
            {
                record = s_Services.Find(r => r.Type == type);
                if (record == null)
                    s_Services.Add(record = new ServiceRecord { Type = type });
                startId = ++s_StartId;
            }
            Looper.MainLooper.Post(() =>
            {
                if (record.Service == null)
                {
                    record.Service = (Service)Activator.CreateInstance(type);
                    record.Service.OnCreate();
                }
                record.Service.OnStartCommand(intent, 0, startId);
            });
            return intent.Component;
        }

        internal static bool StopService(Type type)
        {
            ServiceRecord record;
            lock (s_Lock)
            {
                record = s_Services.Find(r => r.Type == type);
                if (record == null)
                    return false;
                s_Services.Remove(record);
            }
            Looper.MainLooper.Post(() =>
            {
                var service = record.Service;
                if (service == null)
                    return;
                service.OnDestroy();
                if (service.ForegroundId is int id)
                    NotificationManager.Instance.Cancel(id);
            });
            return true;
        }

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (s_Lock) s_Receivers.Add((receiver, filter)); }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (s_Lock)
                if (s_Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException($"Receiver not registered: {receiver}");
        }

        internal static void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> receivers;
            lock (s_Lock)
            {
                if (intent.Component != null)
                    receivers = new List<BroadcastReceiver> { (BroadcastReceiver)Activator.CreateInstance(intent.Component.Type) };
                else
                    receivers = s_Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver)
                        .Concat(ComponentTypes(typeof(BroadcastReceiver)).Where(t => Matches(t, intent)).Select(t => (BroadcastReceiver)Activator.CreateInstance(t))).ToList();
            }
            foreach (var receiver in receivers)
                Looper.MainLooper.Post(() => receiver.OnReceive(Application, intent));
        }

        private static bool Matches(Type component, Intent intent) =>
            component.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action) && (f.DataScheme == null || f.DataScheme == intent.Data?.Scheme));

        // The app's components: concrete subclasses in the loaded assemblies (what the manifest would list).
        private static IEnumerable<Type> ComponentTypes(Type baseType) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(ActivityThread).Assembly).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }).Where(t => !t.IsAbstract && baseType.IsAssignableFrom(t));
    }
}
