/*
 * Builds a fixed theme in code and copies each of its non-null public property values into the
 * application's resource dictionary, keyed by the property's name. LoadTheme needs a running
 * Application, because it writes to Application.Current.Resources. Every call creates a new theme
 * and overwrites the same keys, so calling it again resets any theme resource that was changed in
 * the meantime.
 */
using Xamarin.Forms;

using EvlaTec.DataClasses;

namespace EvlaTec.Helpers
{
    /// <summary>
    /// Builds the app theme and publishes every theme property as an application resource under
    /// the property's name, which is the key the XAML looks up.
    /// </summary>
    public class ThemeManager
    {
        /// <summary>
        /// Null until LoadTheme has run; afterwards it holds the same object whose values were
        /// copied into the resources.
        /// </summary>
        public AppSpedTheme CurrentTheme { get; private set; }

        public void LoadTheme()
        {
            // A fresh default object every time, so no value carries over from a previous call.
            CurrentTheme = CreateDefaultTheme();

            // Reflection finds the keys, so a new property on AppSpedTheme becomes a resource
            // without any change here. For example, ToolbarBackgroundColor ends up in
            // Resources["ToolbarBackgroundColor"].
            foreach (var property in typeof(AppSpedTheme).GetProperties())
            {
                var value = property.GetValue(CurrentTheme);
                // Only reference-type properties can be null here; colors, booleans and Thickness
                // are value types, so they are always published. DefaultURLAddress is
                // string.Empty, not null, so it is published too. A skipped null leaves any
                // earlier resource under that key in place.
                if (value != null)
                {
                    // The indexer adds the key or replaces an existing entry; it does not throw on
                    // a duplicate key.
                    Application.Current.Resources[property.Name] = value;
                }
            }
        }

        /// <summary>
        /// Colors come from hex strings or named colors, images are plain file names, and the flags
        /// and margins complete the set. ShipmentCachedIndicator and PendingCachedIndicator name
        /// the same image. The Thickness arguments are left, top, right and bottom, so the license
        /// plates get 5 units above and below and none at the sides.
        /// </summary>
        private static AppSpedTheme CreateDefaultTheme()
        {
            return new AppSpedTheme
            {
                StandardBackgroundColor = Color.FromHex("#F5F5F5"),
                AppNameBackgroundColor = Color.FromHex("#00507A"),
                AppNameTextColor = Color.White,
                StandardValueBoxesColor = Color.White,
                ToolbarBackgroundColor = Color.FromHex("#00507A"),
                SecondaryToolbarBackgroundColor = Color.Transparent,
                ActionBackgroundColor = Color.White,
                ActionBorderColor = Color.FromHex("#DDDDDD"),
                ActionTextColor = Color.FromHex("#212121"),
                MenuInfoBarBackgroundColor = Color.FromHex("#00507A"),
                MenuMainSectionBackgroundColor = Color.White,
                MenuTextColor = Color.FromHex("#212121"),
                MenuLogoutButtonBackgroundColor = Color.FromHex("#009EE7"),
                MenuLogoutButtonTextColor = Color.White,
                ChatMessageTextColor = Color.FromHex("#212121"),
                ChatMessageSentBackgroundColor = Color.FromHex("#DCF8C6"),
                ChatMessageReceivedBackgroundColor = Color.White,
                ChatActionBarBackgroundColor = Color.White,
                ChatActionBarTextColor = Color.FromHex("#212121"),
                ShipmentBackgroundColor = Color.White,
                ShipmentTextColor = Color.FromHex("#212121"),
                ShipmentSecondaryTextColor = Color.FromHex("#757575"),
                ShipmentButtonBackgroundColor = Color.FromHex("#009EE7"),
                ShipmentSecondaryButtonBackgroundColor = Color.FromHex("#4CAF50"),
                ShipmentStatusAvailableColor = Color.FromHex("#4CAF50"),
                AccentColor = Color.FromHex("#009EE7"),
                PageBackgroundGradientStartColor = Color.FromHex("#FFFFFF"),
                PageBackgroundGradientEndColor = Color.FromHex("#E3F2FD"),
                DividerColor = Color.FromHex("#DDDDDD"),
                MenuDividerColor = Color.FromHex("#DDDDDD"),
                LeftArrowIcon = "ic_back.png",
                RightArrowIcon = "ic_right_arrow.png",
                LoginBackground = "login_background.png",
                LogoIcon = "logo.png",
                LogoIconOnline = "logo_online.png",
                LogoIconOffline = "logo_offline.png",
                DashboardIcon = "dashboard.png",
                DashboardOverviewIcon = "dashboard_overview.png",
                StatusActionIcon = "ic_status_action.png",
                ChatActionIcon = "ic_chat_action.png",
                PendingActionIcon = "ic_pending_action.png",
                HistoryActionIcon = "ic_history_action.png",
                MainMenuIcon = "ic_menu.png",
                MenuOverviewIcon = "ic_menu_overview.png",
                MenuChatIcon = "ic_menu_chat.png",
                MenuSettingsIcon = "ic_menu_settings.png",
                MenuEventsIcon = "ic_menu_events.png",
                MenuHistoryIcon = "ic_menu_history.png",
                MenuPendingIcon = "ic_menu_pending.png",
                MenuLegalNoticeIcon = "ic_menu_legal_notice.png",
                NotificationCircleIcon = "ic_notification_circle.png",
                ShipmentPickupIcon = "ic_pickup.png",
                ShipmentDeliveryIcon = "ic_delivery.png",
                ShipmentDetailsIcon = "ic_details.png",
                ShipmentCachedIndicator = "ic_cached.png",
                PendingCachedIndicator = "ic_cached.png",
                DefaultURLAddress = string.Empty,
                AppName = "EvlaTec",
                ToolbarTitle = "EvlaTec",
                IsUserSectionInStatusVisible = true,
                IsAppNameTitleVisible = true,
                IsLoginBackgroundVisible = false,
                DisplayStationStatusButtonsImagesOnly = false,
                UseBorderShadows = true,
                LicensePlatesMargins = new Thickness(0, 5, 0, 5)
            };
        }
    }
}
