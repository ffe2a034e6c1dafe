// Stands in for the Android halves of Xamarin.Essentials (Platform, BasePlatformPermission), Plugin.CurrentActivity,
// Plugin.FirebasePushNotification (FirebasePushNotificationManager), Rg.Plugins.Popup (Popup.Init, SendBackPressed) and ZXing.Net.Mobile (Platform.Init, PermissionsHandler).
// 002 must not also see the netstandard Xamarin.Essentials.dll at compile time (both declare Xamarin.Essentials.Permissions).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static bool s_Initialized;

        /// <summary>The activity on top once Init has run (Essentials tracks activities from then on).</summary>
        public static Activity CurrentActivity => s_Initialized ? ActivityThread.TopActivity : null;

        public static void Init(Android.App.Application application) { s_Initialized = true; }
        public static void Init(Activity activity, Bundle bundle) { s_Initialized = true; }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static partial class Permissions
    {
        public abstract class BasePermission { }

        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        void Init(Android.App.Application application);
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        // Nothing here asks the plugin for the current activity (Xamarin.Essentials' Platform answers that).
        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public void Init(Android.App.Application application) { }
            public void Init(Activity activity, Bundle bundle) { }
        }
    }
}

namespace Plugin.FirebasePushNotification
{
    /// <summary>The Android entry points of the push plugin.</summary>
    public static class FirebasePushNotificationManager
    {
        public const string DefaultNotificationChannelId = "FirebasePushNotificationChannel";

        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            if (createDefaultNotificationChannel && context.GetSystemService(Context.NotificationService) is NotificationManager manager)
                manager.CreateNotificationChannel(new NotificationChannel(DefaultNotificationChannelId, "General", NotificationImportance.Default));
            // Registration hands out the installation's token (kept with the app's data), a new one when reset.
            if (autoRegistration)
                CrossFirebasePushNotification.Current.SetToken(resetToken ? null : InstallationToken());
        }

        private static string InstallationToken()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(folder))).ToString("N");
        }

        // A tapped push notification's extras would be raised as OnNotificationOpened, which nothing here listens to.
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true) { }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context) { }

        /// <summary>Back goes to the top popup (closed unless it handles it); with no popup open the handler runs.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popup = Services.PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!popup.SendBackButtonPressed())
                Services.PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        // Registers the scanner view's renderer on a device; the scanner page here needs none.
        public static void Init() { }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        // Camera permission answers for a pending scan; scans here ask for none.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
