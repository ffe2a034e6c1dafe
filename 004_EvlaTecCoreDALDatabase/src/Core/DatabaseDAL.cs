/*
 * Generic data access for one entity type on top of SQLite, with every operation run through a
 * DatabaseQueryExecutor built from the database name found on the type. Create, read, update and
 * delete methods each wrap a SQLite connection call in a lambda and pass it to
 * QueryExecutor.Execute together with the method's name. Column-keyed reads and deletes build SQL
 * from the type name and a quoted column name, and bind the value as a parameter. Read by column
 * delegates to ReadAll and takes the first match.
 */
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.Models.Attributes;
using AppSpedCore.Interfaces.Entities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaTec.Core.DAL.Database.Core
{
    public class DatabaseDAL<TEntity> : IDatabaseDAL<TEntity>
        where TEntity : IBaseEntity, new()
    {
        public DatabaseQueryExecutor QueryExecutor { get; }

        public DatabaseDAL()
        {
            // TEntity must carry DatabaseMappingAttribute; without it FirstOrDefault returns null
            // and reading DatabaseName throws a NullReferenceException.
            string databaseName = typeof(TEntity).GetTypeInfo().GetCustomAttributes<DatabaseMappingAttribute>().FirstOrDefault().DatabaseName;
            QueryExecutor = new DatabaseQueryExecutor(databaseName);
        }

        public virtual void Create(TEntity Entity)
        {
            QueryExecutor.Execute((p) => p.Insert(Entity), nameof(Create));
        }

        public virtual void CreateAll(IEnumerable<TEntity> entities)
        {
            QueryExecutor.Execute((p) => p.InsertAll(entities), nameof(CreateAll));
        }

        public virtual TEntity Read(int id)
        {
            return QueryExecutor.Execute((p) => p.Find<TEntity>(id), nameof(Read));
        }

        public virtual TEntity Read(string value, string propertyName)
        {
            var entities = ReadAll(value, propertyName);

            // Yields the first matching row, or default(TEntity) when ReadAll gives null or an
            // empty list.
            return entities == null ? default(TEntity) : entities.FirstOrDefault();
        }

        public virtual IReadOnlyList<TEntity> ReadAll()
        {
            return QueryExecutor.Execute((p) => p.Table<TEntity>().ToList(), nameof(ReadAll));
        }

        /// <summary>
        /// Rows whose given column equals the value; quoted and bound the same way as Delete.
        /// </summary>
        public virtual IReadOnlyList<TEntity> ReadAll(string value, string propertyName)
        {
            // Doubling any double quote keeps the name inside the quoted identifier, so a"b
            // becomes "a""b"; a null name stays null.
            string safePropertyName = propertyName?.Replace("\"", "\"\"");
            return QueryExecutor.Execute((p) => p.Query<TEntity>(string.Format("SELECT * FROM \"{0}\" WHERE \"{1}\" = ?", typeof(TEntity).Name, safePropertyName), new object[] { value }), nameof(ReadAll));
        }

        /// <summary>
        /// The query text is passed through unchanged, so callers must use ? placeholders for
        /// values in args.
        /// </summary>
        public virtual IReadOnlyList<TEntity> ReadAll(string query, params object[] args)
        {
            return QueryExecutor.Execute((p) => p.Query<TEntity>(query, args), nameof(ReadAll));
        }

        public virtual void Update(TEntity entity)
        {
            QueryExecutor.Execute((accessProvider) => accessProvider.Update(entity), nameof(Update));
        }

        public virtual void Delete(TEntity entity)
        {
            QueryExecutor.Execute((accessProvider) => accessProvider.Delete(entity), nameof(Delete));
        }

        public virtual void Delete(string value, string propertyName)
        {
            string safePropertyName = propertyName?.Replace("\"", "\"\"");
            QueryExecutor.Execute((p) => p.Execute(string.Format("DELETE FROM \"{0}\" WHERE \"{1}\" = ?", typeof(TEntity).Name, safePropertyName), new object[] { value }), nameof(Delete));
        }

        public void DeleteAll()
        {
            QueryExecutor.Execute((p) => p.DeleteAll<TEntity>(), nameof(DeleteAll));
        }
    }
}
