/*
 * Tests UI helpers in process: the localization loader, the converters that turn a navigation
 * action or a count into text, the phone and URL entry rules, the notification manager fed through
 * the push plugin, the forced-logout message box, version ranking and external-table templates.
 * Small private classes at the end implement localization, resources, system info and the
 * notification launcher, so each test can read back what was produced. Tests that change
 * Device.PlatformServices, popup actions or Application.Current put them back in finally blocks,
 * because every test of the platform collection shares them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using EvlaTec.Converters;
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Chat;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.Core.Services.Firebase;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;
using EvlaTec.Validations;
using EvlaTec.ViewModels.Popups;
using EvlaTec.Views.Popups;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvlaTec.Tests
{
    [Collection(TestPlatform.Name)]
    public class UIHelpersTests
    {
        public UIHelpersTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void LanguageSwitchChangesTextsAndRunsLanguageActions()
        {
            // This Localization reports en-US, so the names below come out in English before the
            // switch.
            var localization = new Localization(AppSpedResources.ResourceManager);
            var loader = DynamicResourceLoader.Instance;
            bool actionRan = false;
            string changedProperty = "none";
            // The action is filed under this test's type and must run when the language changes.
            loader.LanguageChangedCommand.AddAction(GetType(), () => actionRan = true);
            loader.PropertyChanged += (s, e) => changedProperty = e.PropertyName;

            Assert.Equal("Settings", ActionToDisplayedNameConverter.Convert(NavigationAction.Settings, localization));
            Assert.Equal("Logout", ActionToDisplayedNameConverter.Convert(NavigationAction.Logout, localization));

            // Switching to de-DE must change the converter's texts, run the registered action and
            // raise PropertyChanged with a null name, which tells bindings that every property
            // changed.
            loader.UpdateLocalizations(new CultureInfo("de-DE"));

            Assert.Equal("Einstellungen", ActionToDisplayedNameConverter.Convert(NavigationAction.Settings, localization));
            Assert.Equal("Impressum", ActionToDisplayedNameConverter.Convert(NavigationAction.LegalNoticeFromMenu, localization));
            Assert.True(actionRan);
            Assert.Null(changedProperty);
        }

        /// <summary>
        /// The cases fix the word form by count: 1 gives the single form, 3 and 22 the few form, 12
        /// and 21 the multiple form, and a negative count an empty text. The action decides whether
        /// route or message texts are used.
        /// </summary>
        [Theory]
        [InlineData(1, NavigationAction.PushGalleryPhotosPage, "SingleRouteNotificationText")]
        [InlineData(3, NavigationAction.PushGalleryPhotosPage, "FewRouteNotificationText")]
        [InlineData(21, NavigationAction.PushGalleryPhotosPage, "MultipleRouteNotificationText")]
        [InlineData(12, NavigationAction.PushNotificationMessagesPage, "MultipleMessageNotificationText")]
        [InlineData(22, NavigationAction.PushNotificationMessagesPage, "FewMessageNotificationText")]
        [InlineData(-3, NavigationAction.PushNotificationMessagesPage, "")]
        public void NotificationCountPicksTheWordForm(int count, NavigationAction action, string key)
        {
            // KeyResourceManager answers each lookup with the key itself, so the converter's
            // result is the resource key it chose.
            var localization = new Localization(new KeyResourceManager());

            Assert.Equal(key, NotificationCountConverter.Convert(count, action, localization));
        }

        [Fact]
        public void EntryRulesMarkPhoneNumbersAndAbsoluteUrls()
        {
            var phone = new PhoneNumberEntryValidationRule();
            var url = new UrlEntryValidationRule();
            var phoneEntry = new Entry();
            var urlEntry = new Entry();
            phoneEntry.Behaviors.Add(phone);
            urlEntry.Behaviors.Add(url);

            phoneEntry.Text = "+49 170 1234567";
            urlEntry.Text = "127.0.0.1:5000";
            Assert.True(phone.IsValid);
            Assert.False(url.IsValid);
            Assert.Equal(Color.Red, urlEntry.TextColor);

            urlEntry.Text = "http://127.0.0.1:5000/";
            Assert.True(url.IsValid);
        }

        [Fact]
        public void NotificationManagerKeepsPushesUntilRemovedAndPostsThemInBackground()
        {
            var platform = Device.PlatformServices;
            // Main-thread work runs inline through InlinePlatformServices, so each delivered push
            // is handled before the next line checks the result.
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, InlinePlatformServices>();
            try
            {
                // Registering Launcher as INotificationLauncher makes every posted notification
                // end up in Launcher.Posted.
                DependencyService.Register<INotificationLauncher, Launcher>();
                DependencyService.Register<FirebaseNotificationsService>();
                DependencyService.Register<WebApiBLL>();
                DependencyService.Register<ChatMessagesBLL>();
                new ClientAssemblyInitializer().Initialize();
                var accessor = DependencyService.Get<ServiceAccessor>();
                accessor.Initialize();
                var manager = accessor.NotificationManager;
                var push = DependencyService.Get<FirebaseNotificationsService>();
                manager.StartListening();
                // Listening twice must not double the handlers; each push still appears once in
                // the lists checked below.
                manager.StartListening();
                push.Start();
                try
                {
                    // In the foreground, pushes are only kept in the manager's lists, which is why
                    // Launcher.Posted is still empty further down.
                    Deliver(Route(7));
                    Deliver(Chat(1, "A"));
                    Deliver(Chat(2, "B"));
                    Deliver(Chat(3, "A"));

                    Assert.Equal(7, Assert.Single(manager.GetRouteNotifications()).TourNo);
                    // Messages are kept per sender in arrival order, so sender A has IDs 1 and 3.
                    Assert.Equal(new[] { 1, 3 }, manager.GetMessageNotifications("A").Select(p => p.WebSpedChatMessageId));

                    // Removing A's unread messages leaves B's one, and the route list is emptied
                    // separately.
                    manager.RemoveUnreadMessages("A");
                    manager.RemoveRouteNotifications();
                    Assert.Equal("B", Assert.Single(manager.GetMessageNotifications()).SenderId);
                    Assert.Empty(manager.GetRouteNotifications());
                    Assert.Empty(Launcher.Posted);

                    // In the background, a route push is also posted through the launcher, as its
                    // tour number with the count text.
                    accessor.NavigationManager.SetCurrentActionToBackground();
                    Deliver(Route(8));
                    Assert.Equal("8: 1 new route", Assert.Single(Launcher.Posted));
                }
                finally
                {
                    // The foreground state is restored and both listeners are stopped, so later
                    // tests start from the same state.
                    accessor.NavigationManager.SetCurrentActionToForeground();
                    manager.StopListening();
                    push.Stop();
                }
            }
            finally
            {
                Device.PlatformServices = platform;
            }
        }

        [Fact]
        public async Task ForcedLogoutReplacesAFormattedMessageBoxAndLogsOutWhenClosed()
        {
            new ClientAssemblyInitializer().Initialize();
            var accessor = DependencyService.Get<ServiceAccessor>();
            accessor.Initialize();
            var navigation = accessor.NavigationManager;
            // The message box popup is registered with its view model, so the dialog manager has a
            // popup to fill and the test can read its parameter back.
            navigation.AddPopupAction(PopupNavigationAction.MessageBox, new MessageBox { BindingContext = new MessageBoxViewModel(accessor) });
            // The message box colours plain text with an application resource.
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            new Application().Resources["ShipmentTextColor"] = Color.Black;
            bool loggedOut = false;
            try
            {
                // A formatted alert is shown first, and the forced-logout alert must take its
                // place.
                await accessor.DialogManager.DisplayAlert(new FormattedString { Spans = { new Span { Text = "Information" } } }, new FormattedString { Spans = { new Span { Text = "Receiver open 8-16" } } });
                await accessor.DialogManager.DisplayForcedLogoutAlert(() => loggedOut = true);

                var messageBox = (MessageBoxViewModel)navigation.GetPopupViewModel(PopupNavigationAction.MessageBox);
                // The box now shows the forced-logout text, and closing it must run the logout
                // callback.
                Assert.Equal(accessor.LocalizationManager.DynamicResourceLoader["ForcedLogoutMessage"], messageBox.Parameter.Message);
                await navigation.ClosePopup(PopupNavigationAction.MessageBox, false);
                Assert.True(loggedOut);
            }
            finally
            {
                navigation.ResetActions();
                Application.Current = null;
            }
        }

        [Fact]
        public void MinorVersionTenRanksAboveMinorVersionNine()
        {
            new ClientAssemblyInitializer().Initialize();
            // The version goes from 1.9 to 1.10. As text, "1.10" sorts before "1.9", so a greater
            // result shows that the parts are compared as numbers.
            var info = new SystemInfo { Version = "1.9.0.0" };
            DependencyService.RegisterSingleton<ISystemInfo>(info);
            var system = new SystemManager();
            system.Initialize(DependencyService.Get<ServiceAccessor>());

            var nine = system.GetBaseApplicationVersion();
            info.Version = "1.10.0.0";

            Assert.True(system.GetBaseApplicationVersion() > nine);
        }

        [Fact]
        public void ExternalTableTemplatesOfTheNextLoginReplaceThoseOfTheLast()
        {
            var templates = new TemplateManager();

            // ClearTemplates between the two logins lets the second Initialize supply the template
            // for the same key pair 20 and 1.
            templates.Initialize(WebApi("first"), null);
            templates.ClearTemplates();
            templates.Initialize(WebApi("second"), null);

            Assert.Equal("second", templates.GetExternalTablesTemplate(20, 1).XAML);
        }

        /// <summary>
        /// Builds settings with no named templates and one external-table template under the key
        /// pair 20 and 1.
        /// </summary>
        private static WebApiEntity WebApi(string externalTableXaml) => new WebApiEntity
        {
            AppSpedWebApiSettingsEntity = new WebApiSettingsEntity
            {
                NamedTemplates = new List<NamedTemplateEntity>(),
                ExternalTableTemplates = new List<ExternalTableTemplateEntity> { new ExternalTableTemplateEntity(externalTableXaml, 20, 1) }
            }
        };

        private static void Deliver(Dictionary<string, object> data)
        {
            CrossFirebasePushNotification.Current.Deliver(data);
        }

        /// <summary>
        /// Payloads are string maps, as the push plugin hands them over. Message type 3 is a route
        /// push, and SentOn holds a quoted JSON string.
        /// </summary>
        private static Dictionary<string, object> Route(int tourNo) => new Dictionary<string, object>
        {
            { "MessageType", "3" }, { "TourId", "1" }, { "TourNo", tourNo.ToString() }, { "SentOn", "\"2024-05-02T10:00:00\"" }
        };

        /// <summary>
        /// Message type 2 is a chat push; the sender, receiver and text values are JSON-quoted
        /// strings inside the map's string values.
        /// </summary>
        private static Dictionary<string, object> Chat(int id, string sender) => new Dictionary<string, object>
        {
            { "MessageType", "2" }, { "WebSpedChatMessageId", id.ToString() }, { "SentOn", "\"2024-05-02T10:00:00\"" },
            { "SenderId", $"\"{sender}\"" }, { "ReceiverId", "\"driver\"" }, { "MessageText", "\"Hello\"" }, { "IsRead", "false" }
        };

        private class Localization : ILocalizationManager
        {
            public Localization(ResourceManager resources)
            {
                DynamicResourceLoader = new DynamicResourceLoader(resources, this, null);
            }

            public DynamicResourceLoader DynamicResourceLoader { get; }
            public List<CultureInfo> GetSupportedCultures() => null;
            public void SetCulture(CultureInfo ci) { }
            public CultureInfo GetCulture() => GetDefaultCulture();
            public CultureInfo GetDefaultCulture() => new CultureInfo("en-US");
            public CultureInfo GetSavedCulture() => GetDefaultCulture();
            public void Initialize(ServiceAccessor accessor) { }
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class SystemInfo : ISystemInfo
        {
            public string Version { get; set; }
            public string GetApplicationVersion() => Version;
        }

        private class KeyResourceManager : ResourceManager
        {
            /// <summary>
            /// Returns the key as its own text, so the converter test sees which key was picked.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) => name;
        }

        public class InlinePlatformServices : TestPlatform.PlatformServices
        {
            /// <summary>
            /// Runs main-thread work at once on the calling thread and leaves every other call to
            /// the base class.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == nameof(IPlatformServices.BeginInvokeOnMainThread))
                {
                    ((Action)args[0])();
                    return null;
                }

                return base.Invoke(targetMethod, args);
            }
        }

        public class Launcher : INotificationLauncher
        {
            public static readonly List<string> Posted = new List<string>();

            public void RemoveAllNotifications() => Posted.Clear();
            /// <summary>
            /// Records each notification as one line of text, with the tour number or the sender
            /// first, so a test can compare what was posted.
            /// </summary>
            public void DisplayNotification(IRoutePushNotification notification, string routeNotificationText) => Posted.Add($"{notification.TourNo}: {routeNotificationText}");
            public void DisplayNotification(IChatMessagePushNotification notification, bool canBeHandled) => Posted.Add($"{notification.SenderId}: {notification.MessageText}");
            public void DisplayToast(string title, string message) { }
        }
    }
}
