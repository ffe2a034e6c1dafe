/*
 * Opens Google Maps to show a point or to start navigation, and checks whether Maps is installed.
 * Each public method builds a view intent from a geo: or google.navigation: URI, pins it to the
 * Maps package and asks the package manager whether any activity resolves it. An activity is
 * launched only when one does, and the boolean results report that outcome.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using System;

namespace EvlaTec.Droid.Helpers
{
    public class DataSharingHelper : IDataSharing
    {
        private const string GOOGLE_MAPS_PACKAGE_ID = "com.google.android.apps.maps";
        public bool IsMapProviderInstalled()
        {
            // The 0,0 point with no label serves only as a probe; the check depends on the URI
            // scheme Maps handles, not on the coordinates.
            var locationSharingIntent = GetLocationIntent("0", "0", string.Empty);
            return IsGoogleProviderIsInstalled(locationSharingIntent);
        }

        public bool ShareLocation(string lattitude, string longitude, string label)
        {
            var locationSharingIntent = GetLocationIntent(lattitude, longitude, label);
            return LaunchGoogleMapsIntent(locationSharingIntent);
        }

        public bool OpenNavigation(string lattitude, string longitude)
        {
            var locationSharingIntent = GetNavigationIntent(lattitude, longitude);
            return LaunchGoogleMapsIntent(locationSharingIntent);
        }

        private bool LaunchGoogleMapsIntent(Intent locationSharingIntent)
        {
            var hasLaunched = false;
            var context = Application.Context;
            PackageManager packageManager = context.PackageManager;
            // Pinning the package keeps other map apps from taking the intent. If Maps is absent,
            // ResolveActivity returns null and false is returned, rather than StartActivity being
            // called with no handler.
            locationSharingIntent.SetPackage(GOOGLE_MAPS_PACKAGE_ID);
            if (locationSharingIntent.ResolveActivity(packageManager) != null)
            {
                context.StartActivity(locationSharingIntent);
                hasLaunched = true;
            }
            return hasLaunched;
        }
        private bool IsGoogleProviderIsInstalled(Intent locationSharingIntent)
        {
            var locationProviderServicesAreInstalled = false;
            var context = Application.Context;
            PackageManager packageManager = context.PackageManager;
            locationSharingIntent.SetPackage(GOOGLE_MAPS_PACKAGE_ID);
            if (locationSharingIntent.ResolveActivity(packageManager) != null)
            {
                locationProviderServicesAreInstalled = true;
            }
            return locationProviderServicesAreInstalled;
        }
        private Intent GetLocationIntent(string lattitude, string longitude, string label)
        {
            // For example, latitude "52.1" and longitude "21.0" give "geo:52.1,21.0", and with the
            // label "Depot" "geo:0,0?q=52.1,21.0(Depot)", a pin that carries the label.
            var locationUri = Android.Net.Uri.Parse(string.IsNullOrEmpty(label) ? $"geo:{lattitude},{longitude}" : $"geo:0,0?q={lattitude},{longitude}({System.Uri.EscapeDataString(label)})");
            var locationSharingIntent = new Intent(Intent.ActionView, locationUri);
            // NewTask is needed because the intent is started from the application context rather
            // than from an activity.
            locationSharingIntent.SetFlags(ActivityFlags.NewTask);
            return locationSharingIntent;
        }
        private Intent GetNavigationIntent(string lattitude, string longitude)
        {
            // The coordinates go into the URI unchanged; mode=d asks Maps for driving navigation.
            var navigationUri = Android.Net.Uri.Parse($"google.navigation:q={lattitude},{longitude}&mode=d");
            var navigationSharingIntent = new Intent(Intent.ActionView, navigationUri);
            navigationSharingIntent.SetFlags(ActivityFlags.NewTask);
            return navigationSharingIntent;
        }
    }
}
