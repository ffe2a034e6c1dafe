using AppSpedCore.Interfaces.Entities;
using System.Collections.Generic;

namespace EvlaTec.Core.DAL.Database.Core.Extensions
{
    /// <summary>
    /// Reads of rows tagged with a web API entity id, shared by the flat and the relational DALs.
    /// </summary>
    public static class WebApiBoundedDatabaseDALExtensions
    {
        public static IReadOnlyList<TEntity> ReadAllByWebApi<TEntity>(this DatabaseDAL<TEntity> dal, int webApiEntityId)
            where TEntity : IWebApiBoundedBaseEntity, new()
        {
            return dal.ReadAll(webApiEntityId.ToString(), nameof(IWebApiBoundedBaseEntity.AppSpedWebApiEntityId));
        }

        /// <summary>
        /// propertyName is placed into the SQL as given, as in DeleteAllByWebApi; id and value are bound.
        /// </summary>
        public static IReadOnlyList<TEntity> ReadAllByWebApi<TEntity>(this DatabaseDAL<TEntity> dal, int webApiEntityId, string propertyName, string value)
            where TEntity : IWebApiBoundedBaseEntity, new()
        {
            return dal.ReadAll($"SELECT * FROM {typeof(TEntity).Name} WHERE {nameof(IWebApiBoundedBaseEntity.AppSpedWebApiEntityId)} = ? AND {propertyName} = ?", webApiEntityId, value);
        }
    }
}
