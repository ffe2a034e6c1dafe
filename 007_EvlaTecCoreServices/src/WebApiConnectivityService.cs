/*
 * Tracks whether the current web API can be reached and raises WebServiceConnectivityChanged when
 * that state flips. InitAsync subscribes to internet-access and current-web-API changes and runs a
 * first check, and each event re-runs the same check. Without internet the check marks the service
 * unreachable; otherwise it queries the diagnostic endpoint for any URL not already confirmed.
 * SetWebApiReachableStateExclusively lets a caller mark a URL reachable directly, so later checks
 * for that URL skip the query.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.Services
{
    public class WebApiConnectivityService : IDisposable, IWebApiConnectivity
    {
        private IConnectivity m_Connectivity;
        private Uri m_CheckedWebApiEntityUrl;

        private WebApiBLL m_WebApiBll;
        private DiagnosticWebApiBll m_DiagnosticWebApiBll;

        public bool IsWebServiceReachable { get; private set; }

        public bool Initialized { get; private set; }

        public event EventHandler<bool> WebServiceConnectivityChanged;

        public WebApiConnectivityService()
        {
            m_DiagnosticWebApiBll = DependencyService.Get<DiagnosticWebApiBll>();
            m_Connectivity = DependencyService.Get<IConnectivity>();
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            // Starts as reachable, so the first check raises the event only if the service turns
            // out to be unreachable.
            IsWebServiceReachable = true;
        }

        public async Task InitAsync()
        {
            if (!Initialized)
            {
                m_Connectivity.InternetAccessStateChanged += OnInternetAccessStateChanged;
                m_WebApiBll.CurrentWebApiChanged += OnCurrentWebApiChanged;
                await UpdateWebServiceReachableStatusAsync(m_WebApiBll.CurrentWebApi);
                Initialized = true;
            }
        }

        public void SetWebApiReachableStateExclusively(Uri value)
        {
            // Raises the event even when the state was already reachable.
            IsWebServiceReachable = true;
            m_CheckedWebApiEntityUrl = value;
            WebServiceConnectivityChanged?.Invoke(this, IsWebServiceReachable);
        }

        private async void OnCurrentWebApiChanged(object sender, WebApiChangedEventArgs e)
        {
            await UpdateWebServiceReachableStatusAsync(e.Entity);
        }

        private async void OnInternetAccessStateChanged(object sender, bool e)
        {
            await UpdateWebServiceReachableStatusAsync(m_WebApiBll.CurrentWebApi);
        }

        private async Task UpdateWebServiceReachableStatusAsync(WebApiEntity webApiEntity)
        {
            bool oldValue = IsWebServiceReachable;

            // Losing internet also forgets the checked URL, so the first check after reconnecting
            // queries the service again.
            if (!m_Connectivity.HasInternetAccess)
            {
                IsWebServiceReachable = false;
                m_CheckedWebApiEntityUrl = null;
            }
            else if (m_CheckedWebApiEntityUrl != webApiEntity.URL)
            {
                // Only re-checked when the URL differs from the last one found reachable, so
                // repeated events for a reachable service do not re-query it, and a failed check is
                // tried again on the next event.
                IsWebServiceReachable = (await m_DiagnosticWebApiBll.CheckWebApiIsReachable(webApiEntity.URL, m_WebApiBll.UserID)).Success;
                m_CheckedWebApiEntityUrl = IsWebServiceReachable ? webApiEntity.URL : null;
            }

            // For example, if the service was reachable and internet is lost, the value becomes
            // false and the event fires once; a further offline event leaves it false and raises
            // nothing.
            if (oldValue != IsWebServiceReachable)
            {
                WebServiceConnectivityChanged?.Invoke(this, IsWebServiceReachable);
            }
        }

        public void Dispose()
        {
            // Handlers are removed only if InitAsync subscribed them.
            if (Initialized)
            {
                m_WebApiBll.CurrentWebApiChanged -= OnCurrentWebApiChanged;
                m_Connectivity.InternetAccessStateChanged -= OnInternetAccessStateChanged;
                Initialized = false;
            }
        }
    }
}
