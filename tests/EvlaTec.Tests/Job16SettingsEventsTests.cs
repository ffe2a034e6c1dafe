/*
 * Checks settings and the event log. Phone tests run a connection test online and after the server
 * stops, switch the language and see it kept in a later phone run, and upload logged events so the
 * list is emptied. A view-model test returns to settings from the server list while no server is
 * selected. It checks that the added entry becomes current, and that the connection test and the
 * location send finish without an unhandled error. It runs under an ErrorCatchingContext that runs
 * posted work inline, and deletes the server entries it added.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.WebApi;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static EvlaTec.Tests.Job01FirstStartTests;

namespace EvlaTec.Tests
{
    /// <summary>Issue 16: settings (connection test, language) and the event log upload.</summary>
    public class Job16SettingsEventsTests
    {
        /// <summary>
        /// Both settings-reaching sequences go through the menu button by its label.
        /// </summary>
        private static readonly string[] ToSettings = { "tap Menu", "tap Settings" };

        [Fact]
        public void ConnectionTestReportsSuccessAndThenTheStoppedBackEnd()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var online = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "tap ic_wifi.png", "wait 2", "screen" }).ToArray());
                Assert.Contains("The connection to the server works.", Step(online, "screen"));

                session.StopServer();
                // The second run does not log in again; the stopped server must produce a failure
                // message.
                var offline = session.Phone(ToSettings.Concat(new[] { "tap ic_wifi.png", "wait 2", "screen" }).ToArray());
                Assert.Contains("The server could not be reached:", Step(offline, "screen"));
            }
        }

        [Fact]
        public void LanguageChosenInSettingsSwitchesTheTextsAndStaysAfterARestart()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var first = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "pick pickerLanguage Deutsch", "screen", "back", "screen" }).ToArray());
                // The settings page switches to German at once, and so does the page reached by
                // "back".
                Assert.Contains("Label \"Allgemeine Einstellungen\"", Step(first, "screen", 1));
                Assert.Contains("Label \"Offene Touren\"", Step(first, "screen", 2));

                // A separate Phone call, with no language chosen again, still shows German texts.
                var second = session.Phone("screen", "tap Menu", "tap Einstellungen", "screen");
                Assert.Contains("Label \"Verlauf\"", Step(second, "screen", 1));
                Assert.Contains("Picker \"Deutsch (Deutschland)\"", Step(second, "screen", 2));
            }
        }

        [Fact]
        public void UploadSendsTheLoggedEventsAndEmptiesTheLog()
        {
            using (var session = new PhoneSession().StartServer())
            {
                // API tracing (double tap on the header) logs the connection test's request as an event.
                var output = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "tap General settings", "tap ic_wifi.png", "wait 2", "tap OK",
                    "tap Menu", "tap Events", "screen", "tap Upload", "tap Confirm", "wait 2", "screen", "tap OK", "tap Menu", "tap Events", "screen" }).ToArray());

                // The toast is read from the output of the "tap General settings" step itself.
                Assert.Contains("toast: Developer options | APITracing enabled.", Step(output, "tap General settings"));
                Assert.Contains("#lblCreationDate", Step(output, "screen", 1));
                Assert.Contains("The events were uploaded.", Step(output, "screen", 2));
                // After a confirmed upload, the events list has no entry rows left.
                Assert.DoesNotContain("#lblCreationDate", Step(output, "screen", 3));
                Assert.Contains("[APITracing]", session.ServerState());
            }
        }
    }

    /// <summary>Issue 16: the settings page when no server entry is selected.</summary>
    [Collection(TestPlatform.Name)]
    public class Job16SettingsPageViewModelTests
    {
        [Fact]
        public void WithNoServerSelectedTheListReturnsAndConnectionTestAndLocationSendFinish()
        {
            TestPlatform.Init();
            var platform = Device.PlatformServices;
            // The current synchronization context is saved and restored in the finally block, like
            // the platform services.
            var context = SynchronizationContext.Current;
            var app = new ErrorCatchingContext();
            var url = new Uri("http://127.0.0.1:5139/");
            // InlinePlatformServices from UIHelpersTests stands in for the platform while this
            // test runs.
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, UIHelpersTests.InlinePlatformServices>();
            // Async void work posted by the view model runs inline and any exception is kept in
            // app.Error instead of being lost.
            SynchronizationContext.SetSynchronizationContext(app);
            try
            {
                new ClientAssemblyInitializer().Initialize();
                var accessor = DependencyService.Get<ServiceAccessor>();
                accessor.Initialize();
                var page = (SettingsPageViewModel)new PageViewModelFactory().Create(NavigationAction.Settings, accessor);

                // Back from the server list, where a server was added, while none is selected.
                page.OnNavigatedFrom(NavigationAction.AvailableWebApis, new ObservableCollection<WebApiViewModel>
                {
                    new WebApiViewModel { URL = url, ConfigurationType = WebApiConfigurationType.Custom, IsNew = true }
                }, false);
                // Waits up to 10 s for the new custom entry to become the current web API.
                Assert.True(SpinWait.SpinUntil(() => page.CurrentWebApi != null, 10000));
                Assert.Equal(url, page.CurrentWebApi.URL);

                // Clearing the current entry sets up the no-server case that the connection test
                // must survive.
                page.CurrentWebApi = null;
                page.TestConnectionCommand.Execute(null);
                // Waiting ends either when the command re-enables itself or when an error was
                // caught. The null check then tells which.
                Assert.True(SpinWait.SpinUntil(() => page.IsConnectionTestEnabled || app.Error != null, 10000));
                Assert.Null(app.Error);

                // A fixed position is set so the location command has something to send.
                CrossGeolocator.Current.SetPosition(48.1, 11.5);
                page.SendGeolocationCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => page.IsSendGeolocationEnabled || app.Error != null, 10000));
                Assert.Null(app.Error);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                Device.PlatformServices = platform;
                // Deletes every stored web API entry with the test URL, so later tests do not find
                // it.
                var dal = new WebApiDatabaseDAL();
                foreach (var added in dal.ReadAll().Where(p => p.URL == url))
                    dal.Delete(added);
            }
        }

        /// <summary>Runs what the app posts at once and keeps what an async void method throws, as the main thread would.</summary>
        private class ErrorCatchingContext : SynchronizationContext
        {
            /// <summary>
            /// Keeps only the first exception caught.
            /// </summary>
            public Exception Error { get; private set; }

            /// <summary>
            /// Runs the callback synchronously on the posting thread instead of queuing it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); }
                catch (Exception e) { Error = Error ?? e; }
            }
        }
    }
}
