/*
 * Activity opened from a notification. It sets up Xamarin.Forms and its plugins, reads from the
 * launching intent which screen to open, and starts the shared App with that choice. The
 * push-notification plugin then processes the same intent.
 */
using Android.App;
using Android.Content.PM;
using Plugin.CurrentActivity;
using Android.OS;
using Android.Views;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using FFImageLoading.Forms.Platform;
using EvlaTec.Core.InversionOfControl;
using EvlaTec.Droid.Urils;
using Android.Gms.Common;
using Plugin.FirebasePushNotification;
using EvlaTec.Core.Common.Enumes;
using System;
using Xamarin.Forms.Platform.Android;

namespace EvlaTec.Droid
{
    /// <summary>
    /// With SingleTop, a launch while this activity is already on top reuses it. The listed
    /// ConfigurationChanges keep rotation from recreating it.
    /// </summary>
    [Activity(Label = "EvlaTec", Icon = "@drawable/ic_launcher", Theme = "@style/AppTheme.BrandedLaunch", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop)]
    public class NotificationLauncherActivity : FormsAppCompatActivity
    {
        public const string ACTION_TO_OPEN = "actionToOpen";

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate and LoadApplication, which use them for the tab bar and
            // toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            Window.RequestFeature(WindowFeatures.ActionBar);
            SetTheme(Resource.Style.MainTheme);
            CrossCurrentActivity.Current.Init(this, bundle);

            base.OnCreate(bundle);

            Popup.Init(this);

            Forms.SetFlags("FastRenderers_Experimental");
            Forms.Init(this, bundle);

            CachedImageRenderer.Init(true);

            // The extra under ACTION_TO_OPEN must hold the exact name of a NavigationAction
            // member. Enum.Parse throws for any other string, including when the extra is absent.
            NavigationAction initialNavigationAction = (NavigationAction)Enum.Parse(typeof(NavigationAction), Intent.GetStringExtra(ACTION_TO_OPEN));

            LoadApplication(new App(initialNavigationAction));

            // Runs after LoadApplication, so the App already exists when the plugin processes the
            // notification carried by this intent.
            FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
        }

    }
}
