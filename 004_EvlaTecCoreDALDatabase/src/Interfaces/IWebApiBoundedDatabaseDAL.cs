using System.Collections.Generic;
using AppSpedCore.Interfaces.Entities;

namespace EvlaTec.Core.DAL.Database.Interfaces
{
    /// <summary>
    /// Interface <see cref="IWebApiBoundedDatabaseDAL{TEntity}"/> que sinaliza funcionalidades para um DAL que tenham entidades que são vinculadas diretamento no banco local (Sqlite)
    /// </summary>
    public interface IWebApiBoundedDatabaseDAL<TEntity> : IDatabaseDAL<TEntity> where TEntity : IWebApiBoundedBaseEntity
    {
        /// <summary>
        /// Removes every entity linked to the given web api entity id.
        /// </summary>
        void DeleteAllByWebApi(int webApiEntityId);

        /// <summary>
        /// Returns the entities linked to the given web api entity id.
        /// </summary>
        IReadOnlyList<TEntity> ReadAllByWebApi(int webApiEntityId);

        /// <summary>
        /// True when at least one entity is linked to the given web api entity id.
        /// </summary>
        bool IsAnyByWebApi(int webApiEntityId);
    }
}
