// Stands in for Mono.Android's Android.Content, Android.Content.PM and Android.Net: contexts and intents that reach
// this process's activities, services and receivers through Android.App.ActivityThread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, SingleTop = 0x20000000, ClearTop = 0x4000000, ClearTask = 0x8000, NoHistory = 0x40000000 }

    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual string PackageName => ActivityThread.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual void StartActivity(Intent intent)
        {
            if (!(this is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            ActivityThread.StartActivity(intent);
        }

        public virtual ComponentName StartService(Intent intent) => ActivityThread.StartService(intent);
        public virtual bool StopService(Intent intent) => ActivityThread.StopService(intent.Component?.Type);
        public virtual void SendBroadcast(Intent intent) => ActivityThread.SendBroadcast(intent);
        /// <summary>
        /// This stub always returns null after registering, whereas Android returns the first
        /// sticky broadcast that matches the filter, if there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { ActivityThread.RegisterReceiver(receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityThread.UnregisterReceiver(receiver);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return NotificationManager.Instance;
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                default: return null;
            }
        }
    }

    public class ContextWrapper : Context { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> m_Actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) => m_Actions.Add(action);
        public bool HasAction(string action) => m_Actions.Contains(action);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, Type type) { PackageName = packageName; Type = type; }
        public string PackageName { get; }
        public string ClassName => Type.FullName;
        public Type Type { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext.PackageName, type); }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags; Package = other.Package;
            Extras = other.Extras == null ? null : new Bundle(other.Extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Package { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtras(Bundle extras) { foreach (var kv in extras.Values) Put(kv.Key, kv.Value); return this; }
        internal Intent Put(string name, object value) { (Extras ??= new Bundle()).Values[name] = value; return this; }

        public string GetStringExtra(string name) => Extras?.Get(name) as string;

        /// <summary>Android's filterEquals: action, data, component and package match; extras do not count.</summary>
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Data?.ToString() == other.Data?.ToString() && Component?.Type == other.Component?.Type && Package == other.Package;

        /// <summary>
        /// The packageManager argument is ignored and the lookup goes through ActivityThread,
        /// whereas Android resolves the intent with the given PackageManager.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager packageManager)
        {
            var type = ActivityThread.ResolveActivityType(this);
            return type == null ? null : new ComponentName(ActivityThread.PackageName, type);
        }

        /// <summary>
        /// Every field is printed here, left empty when it is unset, and cmp gives only the class
        /// name, whereas Android leaves out unset fields and writes the component together with its
        /// package.
        /// </summary>
        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={Component?.ClassName} }}";
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400, UiMode = 0x200, ScreenLayout = 0x100, SmallestScreenSize = 0x800 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    [Flags]
    public enum PackageInfoFlags { }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>Only this app is installed; its name and version come from the manifest (ActivityThread.LoadManifest).</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != ActivityThread.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = ActivityThread.VersionName };
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string m_Text;
        private Uri(string text) { m_Text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => m_Text.IndexOf(':') is var i && i > 0 ? m_Text.Substring(0, i) : null;
        public override string ToString() => m_Text;
    }
}

namespace Android.Util
{
    public class AndroidException : System.Exception
    {
        public AndroidException(string message) : base(message) { }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}
