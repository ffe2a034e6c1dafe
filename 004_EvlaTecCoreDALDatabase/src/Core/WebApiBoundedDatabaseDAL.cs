/*
 * DatabaseDAL for entities tied to a web API record. It adds deletes, reads and an existence check
 * filtered by the AppSpedWebApiEntityId column. Deletes and the count run raw SQL through the
 * inherited executor, naming the table after the entity type. Reads delegate to extension methods.
 */
using EvlaTec.Core.DAL.Database.Core.Extensions;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.Entities.Core;
using AppSpedCore.Interfaces.Entities;
using System.Collections.Generic;

namespace EvlaTec.Core.DAL.Database.Core
{
    public class WebApiBoundedDatabaseDAL<TEntity> : DatabaseDAL<TEntity>, IWebApiBoundedDatabaseDAL<TEntity> where TEntity : IWebApiBoundedBaseEntity, new()
    {
        public void DeleteAllByWebApi(int webApiEntityId)
        {
            QueryExecutor.Execute(s => s.Execute($"DELETE FROM {typeof(TEntity).Name} WHERE {"AppSpedWebApiEntityId"} = ?", webApiEntityId));
        }

        public void DeleteAllByWebApi(int webApiEntityId, string propertyName, string value)
        {
            // The filter column name is interpolated into the SQL, while both values are bound as
            // parameters.
            QueryExecutor.Execute(s => s.Execute($"DELETE FROM {typeof(TEntity).Name} WHERE {"AppSpedWebApiEntityId"} = ? AND {propertyName} = ?", webApiEntityId, value));
        }

        public IReadOnlyList<TEntity> ReadAllByWebApi(int webApiEntityId)
        {
            return WebApiBoundedDatabaseDALExtensions.ReadAllByWebApi(this, webApiEntityId);
        }

        public IReadOnlyList<TEntity> ReadAllByWebApi(int webApiEntityId, string propertyName, string value)
        {
            return WebApiBoundedDatabaseDALExtensions.ReadAllByWebApi(this, webApiEntityId, propertyName, value);
        }

        public bool IsAnyByWebApi(int webApiEntityId)
        {
            // True when at least one row matches. While locked or after a failure, Execute<bool>
            // returns false. nameof is passed so the log names this method.
            return QueryExecutor.Execute(s => s.ExecuteScalar<int>($"SELECT COUNT(*) FROM {typeof(TEntity).Name} WHERE {"AppSpedWebApiEntityId"} = ?", webApiEntityId) > 0, nameof(IsAnyByWebApi));
        }
    }
}
