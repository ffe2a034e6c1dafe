/*
 * Base class for entities that are created on the device and pushed to a web API. Insert binds the
 * entity to the current web API, then tries the web service right away if there is internet
 * access. It falls back to the local database when offline or when the push fails.
 * SynchronizeWithWebApiAsync later pushes whatever GetDataToSynchronize returns, one entity at a
 * time, and deletes each local copy that the server accepts. Derived classes change which entities
 * are pushed and how each one is sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppSpedCore.Interfaces.Entities;
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Interfaces.Helpers;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Core
{
    public abstract class SynchronizableContentBLL<TEntity> where TEntity : IWebApiBoundedBaseEntity, new()
    {
        private IConnectivity m_Connectivity;

        protected IDatabaseDAL<TEntity> DatabaseDal { get; }
        protected InsertableWebDAL<TEntity> WebDal { get; }
        protected IEventLogger EventLogger { get; }
        protected IConnectivity ConnectivityHandler => m_Connectivity;

        public SynchronizableContentBLL(IDatabaseDAL<TEntity> databaseDal, InsertableWebDAL<TEntity> webDal)
        {
            DatabaseDal = databaseDal;
            WebDal = webDal;
            EventLogger = DependencyService.Get<IEventLogger>();
            m_Connectivity = DependencyService.Get<IConnectivity>();
        }

        /// <summary>
        /// If entity is successfully synchronized with WebAPI it won't be added in database
        /// </summary>
        /// <param name="entity">Entity to be inserted.</param>
        public virtual void Insert(TEntity entity)
        {
            try
            {
                // Binding happens before any storage, so both the web call and the local row carry
                // the current web API id.
                entity.BindToWebApi();

                if (m_Connectivity.HasInternetAccess)
                {
                    // The web attempt runs in the background, so Insert returns before the entity
                    // reaches either the server or the database. An exception thrown inside this
                    // task is not caught by the catch below.
                    Task.Run(async ()
                        =>
                    {
                        // The delete flag is false because the entity has not been stored locally
                        // yet, so there is nothing to remove.
                        bool entityIsInsertedInWebApi = await SynchronizeSingleEntityAsync(entity, false);

                        if (!entityIsInsertedInWebApi)
                        {
                            DatabaseDal.Create(entity);
                        }
                    });
                }
                else
                {
                    DatabaseDal.Create(entity);
                }
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(SynchronizableContentBLL<TEntity>));
            }
        }


        /// <summary>
        /// Synchronizes saved entity or entity type list retrieved from GetDataToSynchronize() with the corresponding WebAPI endpoint. This method can be overwriten to customize the synchronization behavior for a more complex object.
        /// </summary>
        public async Task SynchronizeWithWebApiAsync()
        {
            try
            {
                IReadOnlyList<TEntity> entites = GetDataToSynchronize();

                // Entities are pushed one after another, so a slow request holds back the rest. A
                // failure on one entity is logged and returns false, and the loop moves on to the
                // next.
                foreach (TEntity entity in entites)
                {
                    await SynchronizeSingleEntityAsync(entity, true);
                }
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(SynchronizableContentBLL<TEntity>));
            }
        }

        protected virtual IReadOnlyList<TEntity> GetDataToSynchronize()
        {
            IReadOnlyList<TEntity> entites = null;

            try
            {
                // By default every stored entity is a candidate for upload, because entities that
                // reach the server are deleted from the database.
                entites = DatabaseDal.ReadAll();
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(StandardContentBLL<TEntity>));
            }

            return entites;
        }

        protected virtual async Task<bool> SynchronizeSingleEntityAsync(TEntity entity, bool deleteAfterSuccesfulSync)
        {
            try
            {
                var operationResult = await WebDal.InsertAsync(entity);

                if (operationResult.Success)
                {
                    // Only entities read back from the database are deleted after upload; the
                    // Insert path passes false.
                    if (deleteAfterSuccesfulSync)
                    {
                        DatabaseDal.Delete(entity);
                    }

                    return true;
                }
                else
                {
                    EventLogger.Warning($"Error updating entity of type {nameof(entity)}. Reason: {operationResult.ResultRaport}", nameof(SynchronizableContentBLL<TEntity>));
                    return false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(SynchronizableContentBLL<TEntity>));
            }

            return false;
        }
    }
}
