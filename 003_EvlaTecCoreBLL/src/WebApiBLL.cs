/*
 * Tracks the current web service configuration. Its id lives in Settings, and its entity is read
 * lazily from the database and cached in a field. Switching the current service clears that field,
 * stores the new id and raises CurrentWebApiChanged with the reloaded entity. Adding the standard
 * service, reconnecting and updating all end in AddOrUpdateWebApi, which raises the event again
 * when the stored entity is the current one. ClearDatacache locks and clears the databases and the
 * settings, and TryAddStandardWebApiAsync unlocks them. HandleUnauthorizedResponse forwards 401
 * responses to UnauthorizedRequestHandler.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.DAL.Database.WebApi;
using EvlaTec.Core.DAL.Web.WebApi;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.Core.Models.Exceptions;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL
{
    public class WebApiBLL
    {
		#region Constructor

		public WebApiBLL()
		{

            m_WebApiDatabaseDal = new WebApiDatabaseDAL();
            m_WebApiWebDal = new WebApiWebDAL();
            m_DatabaseManager = new DatabasesManager();
		}

		#endregion
		#region Fields

		private DatabasesManager m_DatabaseManager;

		private WebApiWebDAL m_WebApiWebDal;

        /// <summary>
        /// Cached current entity. ChangeCurrentWebApi and ClearDatacache reset it to null so that
        /// the next read reloads it.
        /// </summary>
        private WebApiEntity m_CurrentWebApiEntity;

        private WebApiDatabaseDAL m_WebApiDatabaseDal;

        #endregion

        #region Properties

        /// <summary>
        /// The entity is read only while the field is null and Settings holds an id. A null read is
        /// not cached, so each later access tries the database again.
        /// </summary>
        public WebApiEntity CurrentWebApi
        {
            get
            {
                if(m_CurrentWebApiEntity == null)
                {
                    if(Settings.CurrentWebApiId != null)
                    {
                        m_CurrentWebApiEntity = m_WebApiDatabaseDal.Read((int)Settings.CurrentWebApiId);
                    }
                }

                return m_CurrentWebApiEntity;
            }
        }

		public string UserID
        {
            get
            {
                return Settings.UserId;
            }
        }

		public event System.EventHandler<WebApiChangedEventArgs> CurrentWebApiChanged;

		/// <summary>
		/// Called by HandleUnauthorizedResponse, which swallows anything this delegate throws.
		/// </summary>
		public System.Action UnauthorizedRequestHandler { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// An id of 0 is treated as "the current service". It returns CurrentWebApi even when that
		/// is null, without touching the database.
		/// </summary>
		public WebApiEntity GetWebApiById(int webApiEntityId)
        {   
            if(CurrentWebApi?.EvlaTecId == webApiEntityId || webApiEntityId == 0)
            {
                return CurrentWebApi;
            }

            return m_WebApiDatabaseDal.Read(webApiEntityId);
        }

        /// <summary>
        /// Setting the same user again does nothing. The precondition is a current service, because
        /// its entity is dereferenced in the calls below. The steps clear the cached tour number,
        /// all tokens, the databases without web service configuration and the cached events group.
        /// Only then is the new user stored and the same service re-announced with reason
        /// ChangedUserId.
        /// </summary>
        public void ChangeCurrentUserId(string userId)
        {
            if(Settings.UserId == userId)
            {
                return;
            }

            // The entity is captured before the clearing steps, because its id is needed for the
            // final change notification.
            WebApiEntity oldWebApiEntity = CurrentWebApi;

            UpdateCachedTourNo(
                oldWebApiEntity, 
                null);

            m_WebApiDatabaseDal.ClearTokenInEntities();

            m_DatabaseManager.ClearDatabasesWithoutWebApisConfig();

            EventsBLL eventsBLL = DependencyService.Get<EventsBLL>();
            eventsBLL.ClearCachedEventsGroup();

            Settings.UserId = userId;
            ChangeCurrentWebApi(
                oldWebApiEntity.EvlaTecId,
                WebApiChangedReason.ChangedUserId);
        }

        /// <summary>
        /// Locks the databases before clearing them, then resets the current id, user and culture
        /// without raising CurrentWebApiChanged. CurrentWebApi stays null until a new id is set.
        /// </summary>
        public void ClearDatacache()
        {
            m_DatabaseManager.LockDatabases();
            m_DatabaseManager.ClearDatabases();

            m_CurrentWebApiEntity = null;
            Settings.CurrentWebApiId = null;
            Settings.UserId = null;
            Settings.CultureInfo = null;
        }

        public void ChangeCurrentWebApi(
            int webApiEntityId, 
            WebApiChangedReason ChangedReason)
        {
            // The field is cleared before the event is raised, so the CurrentWebApi passed in the
            // event args is reloaded for the new id.
            m_CurrentWebApiEntity = null;
            Settings.CurrentWebApiId = webApiEntityId;
            CurrentWebApiChanged?.Invoke(
                this, 
                new WebApiChangedEventArgs(ChangedReason, CurrentWebApi));
        }

        public async System.Threading.Tasks.Task<OperationResult<bool>> TryAddStandardWebApiAsync(
            System.Uri webApiUrl, 
            string phoneNumber)
        {
            // Only one standard configuration may exist, and a second attempt throws instead of
            // returning a failed result.
            if (m_WebApiDatabaseDal.IsStandardWebApiExists())
            {
                throw new System.InvalidOperationException(
                    "There is already standard WebApi in database");
            }

            OperationResult<bool> operationResult = new OperationResult<bool>();
            OperationResult<WebApiEntity> getsWebApiResult =
                await m_WebApiWebDal.ReadAsync(webApiUrl, phoneNumber);
            getsWebApiResult.TransferOperationResultTo(operationResult);

            if (getsWebApiResult.Success)
            {
                // The databases are unlocked and the user id is set before anything is stored,
                // which reverses the locking done in ClearDatacache. An events group made while they
                // were locked was never stored, so the next event starts a new one.
                m_DatabaseManager.UnlockDatabases();
                DependencyService.Get<EventsBLL>().ClearCachedEventsGroup();
                Settings.UserId = phoneNumber;
                // The server's interval is taken as minutes: a value of 15 gives a 15-minute
                // synchronization interval.
                Settings.SynchronizationInterval = System.TimeSpan.FromMinutes(getsWebApiResult.Result.AppSpedWebApiSettingsEntity.ApiSynchronisationIntervall);
                AddOrUpdateWebApi(getsWebApiResult.Result);

                IWebApiConnectivity webApiConnectivity = DependencyService.Get<IWebApiConnectivity>();
                // Marks this URL as the only reachable service before it becomes current with
                // reason Added.
                webApiConnectivity.SetWebApiReachableStateExclusively(webApiUrl);

                ChangeCurrentWebApi(
                    getsWebApiResult.Result.EvlaTecId, 
                    WebApiChangedReason.Added);
            }
            
            return operationResult;
        }

        public async System.Threading.Tasks.Task<OperationResult<bool>> ReconnectWithWebApi()
        {
            OperationResult<bool> operationResult =
                new OperationResult<bool>();

            // Without a current service the default result is returned and no request is made.
            if(CurrentWebApi == null)
            {
                return operationResult;
            }

            // The current URL and the stored user id are sent as the credentials, as
            // TryAddStandardWebApiAsync does with the phone number.
            OperationResult<WebApiEntity> gettedWebApiEntity =
                await m_WebApiWebDal.ReadAsync(CurrentWebApi.URL, UserID);
            gettedWebApiEntity.TransferOperationResultTo(operationResult);

            if(!gettedWebApiEntity.Success)
            {
                return operationResult;
            }

            // After a change of user no token is stored, and a server added in Settings has no
            // settings yet: the new ones are taken whole.
            CurrentWebApi.EvlaTecWebApiTokenEntity = CurrentWebApi.EvlaTecWebApiTokenEntity ?? gettedWebApiEntity.Result.EvlaTecWebApiTokenEntity;
            CurrentWebApi.AppSpedWebApiSettingsEntity = CurrentWebApi.AppSpedWebApiSettingsEntity ?? gettedWebApiEntity.Result.AppSpedWebApiSettingsEntity;
            // Token value and expiration are always overwritten from the server, even when a token
            // object was already stored.
            CurrentWebApi.EvlaTecWebApiTokenEntity.ExpirationDate =
                gettedWebApiEntity.Result.EvlaTecWebApiTokenEntity.ExpirationDate;
            CurrentWebApi.EvlaTecWebApiTokenEntity.Token =
                gettedWebApiEntity.Result.EvlaTecWebApiTokenEntity.Token;

            // Because the current entity is stored, this raises an Updated change that clears the
            // cached field, so the URL below is read from the freshly reloaded entity.
            AddOrUpdateWebApi(CurrentWebApi);

            IWebApiConnectivity webApiConnectivity = DependencyService.Get<IWebApiConnectivity>();
            webApiConnectivity.SetWebApiReachableStateExclusively(CurrentWebApi.URL);

            return operationResult;
        }

        public async System.Threading.Tasks.Task<OperationResult<string>> GetWebApiUrlByInfoNo(int infoNo)
        {
            OperationResult<string> operationResult = new OperationResult<string>();
            OperationResult<string> wepApiUrl = new OperationResult<string>();

            wepApiUrl = await m_WebApiWebDal.GetWebApiUrlByInfoNo(infoNo);
            wepApiUrl.TransferOperationResultTo(operationResult);

            // The string is copied only on success. Otherwise only the transferred outcome is
            // returned.
            if (wepApiUrl.Success)
            {
                operationResult.Result = wepApiUrl.Result;
            }

            return operationResult;
        }

        /// <summary>
        /// An EvlaTecId of 0 means the entity has not been stored yet. The current-web-service
        /// check happens before Create, because Create may assign the id.
        /// </summary>
        public void AddOrUpdateWebApi(WebApiEntity entity)
        {
            bool isCurrentWebApi = entity.EvlaTecId == CurrentWebApi?.EvlaTecId;

            if (entity.EvlaTecId == 0)
            {
                m_WebApiDatabaseDal.Create(entity);
            }
            else
            {
                m_WebApiDatabaseDal.Update(entity);
            }

            // A new entity with id 0 does not count as current while a stored current service
            // exists, since that service has a non-zero id.
            if (isCurrentWebApi)
            {
                ChangeCurrentWebApi(entity.EvlaTecId, WebApiChangedReason.Updated);
            }

        }

        /// <summary>
        /// Each entity is stored separately, so the entity matching the current service triggers
        /// its own Updated notification.
        /// </summary>
        public void AddOrUpdateWebApis(System.Collections.Generic.IEnumerable<WebApiEntity> entities)
        {
            foreach (WebApiEntity entity in entities)
            {
                AddOrUpdateWebApi(entity);
            }
        }

        /// <summary>
        /// Throws on the current web service or the standard configuration. Reads
        /// CurrentWebApi.EvlaTecId without a null check.
        /// </summary>
        public void DeleteWebApi(WebApiEntity entity)
        {
            if (CurrentWebApi.EvlaTecId == entity.EvlaTecId)
            {
                throw new WebApiDeleteException(
                    WebApiDeleteResult.DeletingCurrentWebApi, 
                    "Removing a current WebApi is not allowed.");
            }

            if (entity.ConfigurationType == WebApiConfigurationType.Standard)
            {
                throw new WebApiDeleteException(
                    WebApiDeleteResult.DeletingStandardConfig, 
                    "Cannot remove a standard WebApi configuration");
            }

            m_WebApiDatabaseDal.Delete(entity);
        }

        public System.Collections.Generic.IEnumerable<WebApiEntity> GetWebApiEntities()
        {
            return m_WebApiDatabaseDal.ReadAll();
        }
		
        /// <summary>
        /// The in-memory entity and its database row are updated together. Passing null clears the
        /// cached tour, which DeleteContainerData in StationBLL then treats as "nothing cached".
        /// </summary>
        public void UpdateCachedTourNo(
            WebApiEntity webApiEntity,
            System.Nullable<int> tourNo)
        {
            webApiEntity.CachedTourNo = tourNo;
            m_WebApiDatabaseDal.UpdateCachedTourNo(webApiEntity.EvlaTecId, tourNo);
        }

		/// <summary>
		/// Try to handle an unauthorized 401 HTTP response. By informing any interested parties
		/// to it aka. <see cref="UnauthorizedRequestHandler"/>.
		/// </summary>
		/// <remarks>
		/// 'Informing' in the case of <see cref="WebApiBLL"/>.<see cref="UnauthorizedRequestHandler"/>
		/// means calling the delegate.
		/// </remarks>
		public void HandleUnauthorizedResponse()
		{
			try
			{
				this.UnauthorizedRequestHandler?.Invoke();
			}
			catch(System.Exception)
			{
				// Do nothing. The call right above (where the delegate is called) may cause
				// an exception that must not propagate to the caller of this method.
			}
		}
		#endregion
	}
}
