/*
 * Reads come from Dal's web-API extension methods and are filled with children only when asked.
 * Deletes first read the matching parents, then remove them row by row rather than with one DELETE
 * statement. A null result from the reader passes through unchanged, and a delete then does
 * nothing.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Core.Extensions;
using EvlaTec.Core.Models.Entities.Core;
using System.Collections.Generic;

namespace EvlaTec.Core.DAL.Database.Core
{
    /// <summary>
    /// Narrows the entity type to web-API-bound entities and reads or deletes them per web API,
    /// with or without their child rows.
    /// </summary>
    public abstract class WebApiBoundedRelationalDatabaseDAL<TEntity> : RelationalDatabaseDAL<TEntity>
        where TEntity : WebApiBoundedBaseEntity, new()
    {
        /// <summary>
        /// withChildrens defaults to true here, whereas the filtered overload requires it.
        /// </summary>
        public IReadOnlyList<TEntity> ReadAllByWebApi(int webApiEntityId, bool withChildrens = true)
        {
            return ReadChildrens(Dal.ReadAllByWebApi(webApiEntityId), withChildrens);
        }

        public IReadOnlyList<TEntity> ReadAllByWebApi(int webApiEntityId, string propertyName, string value, bool withChildrens)
        {
            return ReadChildrens(Dal.ReadAllByWebApi(webApiEntityId, propertyName, value), withChildrens);
        }

        public void DeleteAllByWebApi(int webApiEntityId, bool withChildrens)
        {
            // With withChildrens false, the parents are read without children and each row is
            // still deleted individually.
            DeleteEntities(ReadAllByWebApi(webApiEntityId, withChildrens), withChildrens);
        }

        public void DeleteAllByWebApi(int webApiEntityId, string propertyName, string value, bool withChildrens)
        {
            DeleteEntities(ReadAllByWebApi(webApiEntityId, propertyName, value, withChildrens), withChildrens);
        }

        /// <summary>
        /// Shares its name with the abstract per-entity hook and is chosen by its two parameters.
        /// It calls the hook once per entity.
        /// </summary>
        private IReadOnlyList<TEntity> ReadChildrens(IReadOnlyList<TEntity> entities, bool withChildrens)
        {
            if (entities != null && withChildrens)
            {
                entities.ForEach(s => ReadChildrens(s));
            }

            return entities;
        }

        /// <summary>
        /// Children are read before the delete so that DeleteChildrens sees their lists.
        /// </summary>
        private void DeleteEntities(IReadOnlyList<TEntity> entities, bool withChildrens)
        {
            // For each parent, the row is deleted first, followed by its children when requested.
            entities?.ForEach(s =>
            {
                Dal.Delete(s);

                if (withChildrens)
                    DeleteChildrens(s);
            });
        }
    }
}
