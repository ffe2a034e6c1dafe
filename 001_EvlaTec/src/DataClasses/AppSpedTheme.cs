/*
 * Holds one visual theme as plain settable values: colors for screens, menus, chat and shipments,
 * image names for icons and backgrounds, a few texts, and layout flags. Only IsDashboardVisible is
 * computed; every other member is an auto-property with no validation.
 */
using Xamarin.Forms;
using EvlaTec.Core.Common;

namespace EvlaTec.DataClasses
{
    public class AppSpedTheme
    {
        /// <summary>
        /// Several color names match resource keys that the converters look up in
        /// Application.Current.Resources, such as ShipmentButtonBackgroundColor and
        /// ChatMessageSentBackgroundColor. Those converters read the resources, not these
        /// properties, so a value set here does not reach them through that lookup.
        /// </summary>
        public Color StandardBackgroundColor { get; set; }
        public Color AppNameBackgroundColor { get; set; }
        public Color AppNameTextColor { get; set; }
        public Color StandardValueBoxesColor { get; set; }
        public Color ToolbarBackgroundColor { get; set; }
        public Color SecondaryToolbarBackgroundColor { get; set; }
        public Color ActionBackgroundColor { get; set; }
        public Color ActionBorderColor { get; set; }
        public Color ActionTextColor { get; set; }
        public Color MenuInfoBarBackgroundColor { get; set; }
        public Color MenuMainSectionBackgroundColor { get; set; }
        public Color MenuTextColor { get; set; }
        public Color MenuLogoutButtonBackgroundColor { get; set; }
        public Color MenuLogoutButtonTextColor { get; set; }
        public Color ChatMessageTextColor { get; set; }
        public Color ChatMessageSentBackgroundColor { get; set; }
        public Color ChatMessageReceivedBackgroundColor { get; set; }
        public Color ChatActionBarBackgroundColor { get; set; }
        public Color ChatActionBarTextColor { get; set; }
        public Color ShipmentBackgroundColor { get; set; }
        public Color ShipmentTextColor { get; set; }
        public Color ShipmentSecondaryTextColor { get; set; }
        public Color ShipmentButtonBackgroundColor { get; set; }
        public Color ShipmentSecondaryButtonBackgroundColor { get; set; }
        public Color ShipmentStatusAvailableColor { get; set; }
        public Color AccentColor { get; set; }
        public Color PageBackgroundGradientStartColor { get; set; }
        public Color PageBackgroundGradientEndColor { get; set; }
        public Color DividerColor { get; set; }
        public Color MenuDividerColor { get; set; }
        /// <summary>
        /// Icons and backgrounds are held as name strings and start null in a new instance, as do
        /// the URL and title texts.
        /// </summary>
        public string LeftArrowIcon { get; set; }
        public string RightArrowIcon { get; set; }
        public string LoginBackground { get; set; }
        public string LogoIcon { get; set; }
        public string LogoIconOnline { get; set; }
        public string LogoIconOffline { get; set; }
        public string DashboardIcon { get; set; }
        public string DashboardOverviewIcon { get; set; }
        public string StatusActionIcon { get; set; }
        public string ChatActionIcon { get; set; }
        public string PendingActionIcon { get; set; }
        public string HistoryActionIcon { get; set; }
        public string MainMenuIcon { get; set; }
        public string MenuOverviewIcon { get; set; }
        public string MenuChatIcon { get; set; }
        public string MenuSettingsIcon { get; set; }
        public string MenuEventsIcon { get; set; }
        public string MenuHistoryIcon { get; set; }
        public string MenuPendingIcon { get; set; }
        public string MenuLegalNoticeIcon { get; set; }
        public string NotificationCircleIcon { get; set; }
        public string ShipmentPickupIcon { get; set; }
        public string ShipmentDeliveryIcon { get; set; }
        public string ShipmentDetailsIcon { get; set; }
        public string ShipmentCachedIndicator { get; set; }
        public string PendingCachedIndicator { get; set; }
        public string DefaultURLAddress { get; set; }
        public string AppName { get; set; }
        public string ToolbarTitle { get; set; }
        /// <summary>
        /// Read-only and recomputed on each get, so it becomes true only when
        /// CommonExtensions.IsNullOrEmpty reports DashboardIcon as not empty; setting DashboardIcon
        /// alone changes it.
        /// </summary>
        public bool IsDashboardVisible { get { return !CommonExtensions.IsNullOrEmpty(DashboardIcon); } }
        /// <summary>
        /// These flags are plain settable values and start false in a new instance.
        /// </summary>
        public bool IsUserSectionInStatusVisible { get; set; }
        public bool IsAppNameTitleVisible { get; set; }
        public bool IsLoginBackgroundVisible { get; set; }
        public bool DisplayStationStatusButtonsImagesOnly { get; set; }
        public bool UseBorderShadows { get; set; }
        /// <summary>
        /// Thickness is a struct, so this is zero on every side until it is set.
        /// </summary>
        public Thickness LicensePlatesMargins { get; set; }
    }
}
