/*
 * Creates a table for each entity type in the database named by that type's
 * DatabaseMappingAttribute, and records which types live in which database. The Clear methods use
 * that record to empty each database table by table. The schema map is static and filled only by
 * successful CreateTable calls, so clearing reaches only the tables registered in this process.
 * Lock and unlock are forwarded to a query executor whose flag is static, so they affect every
 * executor.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaTec.Core.DAL.Database.Core.Provider
{
    public class DatabasesManager
    {
        private static Dictionary<string, List<Type>> DatabasesSchemas = new Dictionary<string, List<Type>>();
        private DatabaseQueryExecutor m_QueryExecutor;

        public DatabasesManager()
        {
            // This executor is used here only for its static lock flag. Constructing it opens and
            // caches the "AppSpedShipments" connection.
            m_QueryExecutor = new DatabaseQueryExecutor("AppSpedShipments");
        }

        public void CreateTable<TEntity>()
            where TEntity : BaseEntity, new()
        {
            // Any failure is swallowed, and the type is then not recorded. Failures include a type
            // without DatabaseMappingAttribute, where First throws, as well as open and create
            // errors.
            try
            {
                var type = typeof(TEntity);

                var dbName = type.GetTypeInfo().GetCustomAttributes<DatabaseMappingAttribute>().First().DatabaseName;

                // A separate short-lived connection, not the cached one, is disposed as soon as
                // the table exists.
                using (DatabaseAccessProvider dbConnection = new DatabaseAccessProvider(dbName))
                {
                    dbConnection.CreateTable<TEntity>();

                    // Registration follows a successful CreateTable. A type created twice is
                    // listed twice and is therefore deleted from twice when the database is
                    // cleared.
                    if (DatabasesSchemas.TryGetValue(dbName, out List<Type> schemas))
                    {
                        schemas.Add(type);
                    }
                    else
                    {
                        DatabasesSchemas.Add(dbName, new List<Type> { type });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void LockDatabases()
        {
            m_QueryExecutor.LockDatabases();
        }

        public void UnlockDatabases()
        {
            m_QueryExecutor.UnlockDatabases();
        }

        public void ClearDatabases()
        {
            ClearContentFromDatabases(DatabasesSchemas.Keys);
        }

        /// <summary>
        /// Keeps the AppSpedConfig database so service settings and tokens survive the wipe.
        /// </summary>
        public void ClearDatabasesWithoutWebApisConfig()
        {
            var databases = DatabasesSchemas.Keys.Where(s => s != "AppSpedConfig");

            ClearContentFromDatabases(databases);
        }

        private void ClearContentFromDatabases(IEnumerable<string> databases)
        {
            foreach (var database in databases)
            {
                // Each database is cleared on its own new connection. Rows are deleted and the
                // tables are kept. Table names come from the CLR type name, which is sqlite-net's
                // default table naming. Nothing is caught here, so one failing DELETE stops the
                // rest.
                using (var databaseAccessProvider = new DatabaseAccessProvider(database))
                {
                    foreach (var databaseTable in DatabasesSchemas[database])
                    {
                        databaseAccessProvider.Execute("DELETE FROM " + databaseTable.Name);
                    }
                }
            }
        }
    }
}
