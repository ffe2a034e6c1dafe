/*
 * Base class for content that is only stored locally. Create, Read, Update and Delete forward to
 * the database DAL given at construction. Each method logs any exception and does not rethrow it,
 * so callers never see DAL errors. The web DAL is only held for derived classes, and none of these
 * methods call it.
 */
using System;
using AppSpedCore.Interfaces.Entities;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities.Core;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Core
{
    public abstract class StandardContentBLL<TEntity> where TEntity : IWebApiBoundedBaseEntity, new()
    {
        protected IDatabaseDAL<TEntity> DatabaseDAL { get; }
        protected WebDALBase<TEntity> WebDAL { get; }
        protected IEventLogger EventLogger { get; }
        protected IConnectivity ConnectivityHandler { get; }

        /// <summary>
        /// If WebDAL is null in derived class, related API calls will be ignored and not executed.
        /// </summary>
        public StandardContentBLL(IDatabaseDAL<TEntity> databaseDAL, WebDALBase<TEntity> webDAL = null)
        {
            DatabaseDAL = databaseDAL;
            WebDAL = webDAL;

            EventLogger = DependencyService.Get<IEventLogger>();
            ConnectivityHandler = DependencyService.Get<IConnectivity>();
        }

        public virtual void Create(TEntity entity)
        {
            try
            {
                DatabaseDAL.Create(entity);
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(StandardContentBLL<TEntity>));
            }
        }

        /// <summary>
        /// When the lookup throws, the result is default(TEntity), which is null for reference
        /// types. Callers cannot tell a missing row from a failed read.
        /// </summary>
        public virtual TEntity Read(int id)
        {
            TEntity entity = default(TEntity);

            try
            {
                entity = DatabaseDAL.Read(id);
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(StandardContentBLL<TEntity>));
            }

            return entity;
        }

        public virtual void Update(TEntity entity)
        {
            try
            {
                DatabaseDAL.Update(entity);
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(StandardContentBLL<TEntity>));
            }
        }

        public virtual void Delete(TEntity entity)
        {
            try
            {
                DatabaseDAL.Delete(entity);
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(StandardContentBLL<TEntity>));
            }
        }
    }
}
