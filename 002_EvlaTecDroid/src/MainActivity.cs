/*
 * Starts the Xamarin.Forms app on Android. OnCreate sets layouts and theme, initializes the
 * plugins, registers the platform services and creates App with the page chosen from the launch
 * intent. OnNewIntent handles later notification taps on the running instance by navigating to the
 * mapped page. Both paths pass the intent to the Firebase push manager at the end. Permission
 * results and the back button are forwarded to the plugins that need them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using EvlaTec;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Droid;
using EvlaTec.Droid.DAL.Database.Core;
using EvlaTec.Droid.DependencyServices;
using EvlaTec.Droid.Helpers;
using EvlaTec.Droid.Localizations;
using EvlaTec.Droid.Services;
using EvlaTec.Droid.Services.BackgroundServices;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

/// <summary>
/// The launcher entry point. SingleTop hands a tapped notification's intent to the running
/// instance (OnNewIntent); its action is the FcmPushNotificationType name.
/// </summary>
[Activity(Label = "EvlaTec", Icon = "@drawable/ic_launcher", Theme = "@style/AppTheme.BrandedLaunch", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop)]
public class MainActivity : FormsAppCompatActivity
{
    protected override void OnCreate(Bundle bundle)
    {
        // Both layouts must be set before base.OnCreate, which inflates them.
        FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
        FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

        Window.RequestFeature(WindowFeatures.ActionBar);
        // Replaces the branded launch theme from the attribute before any content is created.
        SetTheme(Resource.Style.MainTheme);
        CrossCurrentActivity.Current.Init(this, bundle);

        base.OnCreate(bundle);

        Xamarin.Essentials.Platform.Init(this, bundle);
        Popup.Init(this);

        // Flags only take effect when set before Forms.Init.
        Forms.SetFlags("FastRenderers_Experimental");
        Forms.Init(this, bundle);

        CachedImageRenderer.Init(true);
        ZXing.Net.Mobile.Forms.Android.Platform.Init();

        // The App constructor resolves these at once (assembly initializers, database, localization).
        RegisterPlatformServices();

        LoadApplication(new App(GetActionToOpen(Intent)));

        // Runs after LoadApplication, so the app exists when the push plugin handles the launch
        // intent.
        FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
    }

    protected override void OnNewIntent(Intent intent)
    {
        base.OnNewIntent(intent);
        // Stores the new intent, so later reads of Intent see the latest one.
        Intent = intent;

        // The app is asleep here (paused before a new intent): the page opens first and the app
        // then resumes on it.
        var actionToOpen = GetActionToOpen(intent);
        // Main means no known notification target: no navigation happens, and only the push plugin
        // handles the intent.
        if (actionToOpen != NavigationAction.Main)
        {
            var navigationManager = DependencyService.Get<INavigationManager>();
            navigationManager.SetCurrentActionToForeground();
            navigationManager.GoToAction(navigationManager.CurrentAction, actionToOpen, null);
            navigationManager.SetCurrentActionToBackground();
        }

        FirebasePushNotificationManager.ProcessIntent(this, intent, true);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
        // Forwarded to both plugins that ask for permissions, then to the base class.
        Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public override void OnBackPressed()
    {
        // The popup plugin handles back for an open popup and calls base.OnBackPressed when it
        // does not consume the press.
        Popup.SendBackPressed(base.OnBackPressed);
    }

    /// <summary>
    /// A tapped chat notification opens the chat, a route notification the tour overview;
    /// any other start opens the main page.
    /// </summary>
    private static NavigationAction GetActionToOpen(Intent intent)
    {
        // A null or unmatched action makes TryParse return false and leaves the enum's default
        // value, which the switch then maps like any other value; the match is case-sensitive.
        Enum.TryParse(intent?.Action, out FcmPushNotificationType notificationType);
        switch (notificationType)
        {
            case FcmPushNotificationType.ChatMessage:
                return NavigationAction.Chat;
            case FcmPushNotificationType.RouteDataUpdate:
                return NavigationAction.Overview;
            default:
                return NavigationAction.Main;
        }
    }

    private void RegisterPlatformServices()
    {
        // The lambdas capture the application context rather than this activity.
        var context = Android.App.Application.Context;
        DependencyService.Register<CultureInfoManager>();
        DependencyService.Register<AndroidSqliteConnectionResolver>();
        DependencyService.Register<AndroidUnhandledExceptionCollectorService>();
        DependencyService.Register<AndroidBackgroundService>();
        DependencyService.Register<SystemInfo>();
        DependencyService.Register<DataSharingHelper>();
        DependencyService.Register<NotificationLauncher>();
        // A single instance whose two delegates start and stop the activity recognition background
        // service.
        DependencyService.RegisterSingleton<IUserActivityDetectionService>(new AndroidUserActivityDetectionService(
            () => context.StartService(new Intent(context, typeof(UserActivityRecognitionBackgroundService))),
            () => context.StopService(new Intent(context, typeof(UserActivityRecognitionBackgroundService)))));
    }
}
