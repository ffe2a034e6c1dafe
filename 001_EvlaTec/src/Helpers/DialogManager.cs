/*
 * Shows message boxes, confirmation prompts, a minimum-version warning and a QR scanner, mostly by
 * passing parameter objects to the navigation manager's popup navigation. Its dependencies come
 * from ServiceAccessor through Initialize and must be set before any display method runs;
 * localized texts come from the DynamicResourceLoader or AppSpedResources.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.BLL;
using EvlaTec.ViewModels.Popups;

using EvlaTec.Interfaces.Helpers;
using EvlaTec.DataClasses;

namespace EvlaTec.Helpers
{
	public class DialogManager : IDialogManager, IServiceAccessorInjectionTarget
	{
		private INavigationManager NavigationManager { get; set; }
		private ILocalizationManager LocalizationManager { get; set; }
		private WebApiBLL WebApiBLL { get; set; }
		private ISystemManager SystemManager { get; set; }

        /// <summary>
        /// Copies references from the accessor; calling it again replaces them with the accessor's
        /// current ones.
        /// </summary>
        public void Initialize(ServiceAccessor accessor)
        {
            NavigationManager = accessor.NavigationManager;
            LocalizationManager = accessor.LocalizationManager;
            WebApiBLL = accessor.WebApiBLL;
            SystemManager = accessor.SystemManager;
        }

        public async Task DisplayAlert(NavigationAction navigationAction, string message)
        {
            // Shows the message with the default title and OK text and with no callback.
            await DisplayAlert(null, message, null, null);
        }

        /// <summary>
        /// A null title or button text is replaced by the ApplicationTitle or OK resource; for
        /// example, (null, "x", null, null) shows "x" under the application title with an OK
        /// button. The callback is passed on to the popup navigation.
        /// </summary>
        public async Task DisplayAlert(string title, string message, string buttonText, Action Callback)
        {
            var paramObj = new AppSpedMessageBoxParameter
            {
                Title = title ?? Localizations.AppSpedResources.ApplicationTitle,
                Message = message,
                ButtonText = buttonText ?? Localizations.AppSpedResources.OK
            };

            await NavigationManager.GoToPopupAction(PopupNavigationAction.MessageBox, paramObj, Callback);
        }

        /// <summary>
        /// Suppresses duplicates: if the open message box already shows the forced-logout message,
        /// no second alert opens, so repeated unauthorized responses produce one alert. The button
        /// text is the fixed string "OK", not a resource.
        /// </summary>
        public async Task DisplayForcedLogoutAlert(Action Callback)
        {
            var title = LocalizationManager.DynamicResourceLoader["ForceLogoutTitle"];
            var message = LocalizationManager.DynamicResourceLoader["ForcedLogoutMessage"];
            var buttonText = "OK";

            if (NavigationManager.CurrentPopupAction == PopupNavigationAction.MessageBox)
            {
                var messageBox = (MessageBoxViewModel)NavigationManager.GetPopupViewModel(PopupNavigationAction.MessageBox);
                // A message box opened with formatted text only has a null Message.
                if (string.Equals(messageBox.Parameter.Message, message))
                {
                    return;
                }
            }

            // Whatever popup is current is closed first, including a message box with a different
            // message, and then the alert opens.
            await NavigationManager.ClosePopup(NavigationManager.CurrentPopupAction, false);
            await DisplayAlert(title, message, buttonText, Callback);
        }

		/// <summary>
		/// Unlike the other overloads, a null title stays null, ButtonText is left unset and no
		/// callback is passed.
		/// </summary>
		public async Task DisplayAlert(string title, string message)
		{
            var paramObj = new AppSpedMessageBoxParameter();
            paramObj.Title = title;
            paramObj.Message = message;

            await NavigationManager.GoToPopupAction(PopupNavigationAction.MessageBox, paramObj);
        }

        public async Task DisplayAlert(FormattedString title, FormattedString message)
        {
            // Message stays unset here, so the duplicate check in DisplayForcedLogoutAlert never
            // matches a formatted box.
            var paramObj = new AppSpedMessageBoxParameter
            {
                FormattedTitle = title,
                FormattedMessage = message,
                ButtonText = Localizations.AppSpedResources.OK
            };

            await NavigationManager.GoToPopupAction(PopupNavigationAction.MessageBox, paramObj);
        }

        public async Task DisplayNavigationMenu()
        {
            // The current navigation action is passed as the popup's parameter.
            await NavigationManager.GoToPopupAction(PopupNavigationAction.NavigationMenu, NavigationManager.CurrentAction);
        }

        /// <summary>
        /// Uses the Xamarin.Forms accept/cancel alert and returns true when accept is chosen. If
        /// any of the three resource strings is null, no dialog appears and false is returned.
        /// </summary>
        public async Task<bool> DisplayPromptAsync(NavigationAction currentAction, string prompt)
        {
            var title = LocalizationManager.DynamicResourceLoader["ApplicationTitle"];
            var ok = LocalizationManager.DynamicResourceLoader["ConfirmActionText"];
            var cancel = LocalizationManager.DynamicResourceLoader["CancelActionText"];

            bool response = false;
            if (title != null && ok != null && cancel != null)
            {
                response = await Application.Current.MainPage.DisplayAlert(title, prompt, ok, cancel);
            }

            return response;
        }

        public async Task DisplaySupportedVersionWarning()
        {
            var currentVersion = SystemManager.GetBaseApplicationVersion();
            var minimumVersion = SystemManager.GetMinimumApplicationSupportedVersion(appVersion: true);
            var currentOSVersion = SystemManager.GetPlatformApplicationVersion();
            var minimumOSVersion = SystemManager.GetMinimumApplicationSupportedVersion(appVersion: false);

            // The warning needs both conditions: app version below its minimum and platform
            // version at or below its minimum. For example, app 1.2 below a minimum of 1.3 but
            // platform 15 above a minimum of 14 shows nothing.
            if (currentVersion < minimumVersion && currentOSVersion <= minimumOSVersion)
            {
                var messageObj = new DataClasses.MessageWithURL
                {
                    Title = LocalizationManager.DynamicResourceLoader["MinimumVersionDialogTitleText"],
                    Message = LocalizationManager.DynamicResourceLoader["MinimumVersionDialogMessageText"],
                    URL = $"{WebApiBLL.CurrentWebApi.RawURL}/Home/AppSpedDownloadArea/",
                    URLName = LocalizationManager.DynamicResourceLoader["MinimumVersionDialogURLNameText"]
                };

                await NavigationManager.GoToPopupAction(PopupNavigationAction.MessageWithURL, messageObj);
            } 
        }

        /// <summary>
        /// Pushes a ZXing scanner page without a navigation bar onto the current page's stack. The
        /// task completes once the page is pushed, not when a code is scanned.
        /// </summary>
        public async Task DisplayQrCodePicker(NavigationAction currentAction, Action<string> codeCallback)
        {
            var currentPage = NavigationManager.GetPage(currentAction);

            var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            NavigationPage.SetHasNavigationBar(scanPage, false);

            scanPage.OnScanResult += (result) =>
            {
                // Scanning is turned off at the first result, before the callback and pop are
                // queued on the main thread.
                scanPage.IsScanning = false;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A null result or null text reaches the callback as an empty string.
                    codeCallback?.Invoke(result?.Text ?? string.Empty);
                    await currentPage.Navigation.PopAsync();
                });
            };

            await currentPage.Navigation.PushAsync(scanPage);
		}
    }
}
