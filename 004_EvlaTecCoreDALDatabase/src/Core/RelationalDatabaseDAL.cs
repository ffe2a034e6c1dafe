/*
 * Base for DALs whose entities own rows in other tables. It wraps a DatabaseDAL for the parent
 * table and calls abstract hooks, which subclasses implement, to create, read, update and delete
 * the children alongside each parent operation. Subclasses implement those hooks with the
 * protected helpers, which query a child table by its parent-id column. Reads load children after
 * the parent row is fetched. Create inserts the parent first so the children can reference it.
 * Deletes remove the children after the parent rows, except DeleteAll(), which removes them first.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.Models.Entities.Core;
using AppSpedCore.Interfaces.Entities;
using System.Collections.Generic;
using System.Linq;

namespace EvlaTec.Core.DAL.Database.Core
{
    public abstract class RelationalDatabaseDAL<TEntity> : IDatabaseDAL<TEntity>
        where TEntity : IBaseEntity, new()
    {
        /// <summary>
        /// Exposed to subclasses so they can work on the parent table directly, as the web-API
        /// variant does.
        /// </summary>
        protected DatabaseDAL<TEntity> Dal { get; }

        public RelationalDatabaseDAL()
        {
            Dal = new DatabaseDAL<TEntity>();
        }

        #region IDatabaseDal

        /// <summary>
        /// The parent is inserted first so the children can reference it. The final Update writes
        /// back any changes CreateChildrens made to the parent after that insert.
        /// </summary>
        public virtual void Create(TEntity entity)
        {
            Dal.Create(entity);
            CreateChildrens(entity);
            Dal.Update(entity);
        }

        public virtual void CreateAll(IEnumerable<TEntity> entities)
        {
            // Each entity goes through Create on its own, costing one insert, its children and one
            // update per parent.
            entities.ForEach(s => Create(s));
        }

        public virtual void Delete(TEntity entity)
        {
            // DeleteChildrens receives the in-memory entity, so its identifiers and any loaded
            // child lists remain usable after the row is gone.
            Dal.Delete(entity);
            DeleteChildrens(entity);
        }

        /// <summary>
        /// The matching entities are read before the rows are deleted, since afterwards their ids
        /// are no longer available to find the children.
        /// </summary>
        public virtual void Delete(string value, string propertyName)
        {
            var entities = ReadAll(value, propertyName);

            Dal.Delete(value, propertyName);

            if (entities != null)
                entities.ForEach(s => DeleteChildrens(s));
        }

        /// <summary>
        /// Same steps as Delete(value, propertyName). ReadAll is the virtual, child-loading
        /// overload, so the hook sees the child lists.
        /// </summary>
        public virtual void DeleteAll(string value, string propertyName)
        {
            var entities = ReadAll(value, propertyName);

            Dal.Delete(value, propertyName);

            if (entities != null)
            {
                entities.ForEach(s => DeleteChildrens(s));
            }
        }

        /// <summary>
        /// Parents are read through Dal, without their children, and each parent's children are
        /// deleted before the whole parent table is cleared.
        /// </summary>
        public void DeleteAll()
        {
            foreach (var entity in Dal.ReadAll())
            {
                DeleteChildrens(entity);
            }

            Dal.DeleteAll();
        }

        /// <summary>
        /// Returns null when no row matches. Children are loaded only for a found entity.
        /// </summary>
        public virtual TEntity Read(int id)
        {
            var entity = Dal.Read(id);

            if (entity != null)
                ReadChildrens(entity);

            return entity;
        }

        public virtual TEntity Read(string value, string propertyName)
        {
            var entity = Dal.Read(value, propertyName);

            if (entity != null)
                ReadChildrens(entity);

            return entity;
        }

        public virtual IReadOnlyList<TEntity> ReadAll(string value, string propertyName)
        {
            var entities = Dal.ReadAll(value, propertyName);

            if (entities != null)
            {
                entities.ForEach(s => ReadChildrens(s));
            }

            return entities;
        }

        public virtual IReadOnlyList<TEntity> ReadAll()
        {
            var entities = Dal.ReadAll();

            entities.ForEach(s => ReadChildrens(s));

            return entities;
        }

        /// <summary>
        /// The query and its arguments go to Dal unchanged. Children are then loaded with one hook
        /// call per returned row.
        /// </summary>
        public virtual IReadOnlyList<TEntity> ReadAll(string query, params object[] args)
        {
            var entities = Dal.ReadAll(query, args);

            entities.ForEach(s => ReadChildrens(s));

            return entities;
        }

        /// <summary>
        /// The parent row is written before its children.
        /// </summary>
        public virtual void Update(TEntity entity)
        {
            Dal.Update(entity);

            UpdateChildrens(entity);
        }

        /// <summary>
        /// Called after the parent row is inserted and before it is updated again.
        /// </summary>
        protected abstract void CreateChildrens(TEntity entity);

        protected abstract void ReadChildrens(TEntity entity);

        protected abstract void UpdateChildrens(TEntity entity);

        protected abstract void DeleteChildrens(TEntity entity);

        #endregion IDatabaseDal

        /// <summary>
        /// Deletes every row of TChild's table whose parentIdentifierProperty column equals
        /// parentId. The table name comes from the type name and the column name is interpolated,
        /// while the id is bound as a parameter. It runs through the child DAL's executor, so
        /// errors are swallowed and the call is skipped while databases are locked.
        /// </summary>
        protected void DeleteChildrens<TChild>(DatabaseDAL<TChild> dal, int parentId, string parentIdentifierProperty)
            where TChild : BaseEntity, new()
        {
            dal.QueryExecutor.Execute(s => s.Execute($"DELETE FROM {typeof(TChild).Name} WHERE {parentIdentifierProperty} = ?", parentId));
        }

        /// <summary>
        /// Child rows pointing at a parent; an empty list, never null, when there are none.
        /// </summary>
        protected List<TChild> GetChildrens<TChild>(DatabaseDAL<TChild> dal, int parentId, string parentIdentifierProperty)
            where TChild : BaseEntity, new()
        {
            return dal.ReadAll(parentId.ToString(), parentIdentifierProperty)?.ToList() ?? new List<TChild>();
        }

        /// <summary>
        /// The parent id is matched as text, so 42 is passed as "42". The result is whatever
        /// dal.Read returns for that column.
        /// </summary>
        protected TChild GetChildren<TChild>(DatabaseDAL<TChild> dal, int parentId, string parentIdentifierProperty)
            where TChild : BaseEntity, new()
        {
            return dal.Read(parentId.ToString(), parentIdentifierProperty);
        }
    }
}
