using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Core.Extensions;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.DAL.Database.Core
{
    /// <summary>
    /// Adds nothing yet; it only narrows the entity type to web-API-bound entities.
    /// </summary>
    public abstract class WebApiBoundedRelationalDatabaseDAL<TEntity> : RelationalDatabaseDAL<TEntity>
        where TEntity : WebApiBoundedBaseEntity, new()
    {
    }
}
