/*
 * Pushes locally cached data to the web API in a fixed sequence: location coordinates, shipment
 * statuses, Firebase data, chat messages, then truck and trailer data. A sync runs when
 * SynchronizeAsync is called directly, and again each time the shared connectivity service reports
 * that internet access has been restored. The business-logic objects are resolved from the
 * DependencyService when an instance is created, and Dispose detaches the connectivity handler.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Chat;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.Services
{
    public class CacheSynchronizationService : IDisposable
    {
        private IConnectivity m_Connectivity;
        private ShipmentTruckAndTrailerBLL m_ShipmentTruckAndTrailerBll = DependencyService.Get<ShipmentTruckAndTrailerBLL>();
        private LocationCoordinatesBLL m_LocationCoordinatesBll = DependencyService.Get<LocationCoordinatesBLL>();
        private ShipmentStatusBLL m_ShipmentStatusBll = DependencyService.Get<ShipmentStatusBLL>();
        private FirebaseDataBLL m_FirebaseDataBll = DependencyService.Get<FirebaseDataBLL>();
        private ChatMessagesBLL m_ChatMessagesSynchronizationBll = DependencyService.Get<ChatMessagesBLL>();

        public CacheSynchronizationService()
        {
            m_Connectivity = DependencyService.Get<IConnectivity>();
            m_Connectivity.InternetAccessStateChanged += ConnectivityStatusChanged;
        }

        public void Dispose()
        {
            m_Connectivity.InternetAccessStateChanged -= ConnectivityStatusChanged;
        }

        public async Task SynchronizeAsync()
        {
            try
            {
                //If internet access is not available, the synchronization will not be executed.
                if (!m_Connectivity.HasInternetAccess)
                {
                    return;
                }

                // Steps are awaited one after another. If any step throws, the remaining steps are
                // skipped and the exception is logged rather than propagated.
                await m_LocationCoordinatesBll.SynchronizeWithWebApiAsync();
                await m_ShipmentStatusBll.SynchronizeWithWebApiAsync();
                await m_FirebaseDataBll.SynchronizeWithWebApiAsync();
                await m_ChatMessagesSynchronizationBll.SynchronizeWithWebApiAsync();
                await m_ShipmentTruckAndTrailerBll.SynchronizeWithWebApiAsync();
            }
            catch (Exception ex)
            {
                DependencyService.Get<IEventLogger>().Error(ex);
            }
        }

        private async void ConnectivityStatusChanged(object sender, bool e)
        {
            if (e)
            {
                // Only a change to connected starts a sync. It runs on a thread-pool thread, and
                // its errors are already logged inside SynchronizeAsync.
                await Task.Run(async () => { await SynchronizeAsync(); });
            }
        }
    }
}
