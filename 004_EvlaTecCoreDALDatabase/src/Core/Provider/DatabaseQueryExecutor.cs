/*
 * Runs delegates against one connection cached per database name and turns exceptions into a
 * silent return, or into default(T) for the generic overload. Errors are logged through
 * IEventLogger for every database except "AppSpedEvents". The constructor makes sure a connection
 * for its name sits in the static dictionary, and each Execute looks that connection up again by
 * name. A static lock flag, shared by all instances, makes every Execute return without running
 * while it is set.
 */
using EvlaTec.Core.Interfaces.Helpers;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Database.Core.Provider
{
    public class DatabaseQueryExecutor : IDisposable
    {
        #region Public Constructors

        public DatabaseQueryExecutor(string dbName)
        {
            m_DbName = dbName;
            m_DbAccessLocked = false;

            // Exceptions from executors for "AppSpedEvents" are swallowed without being logged.
            m_ShouldLogExceptions = dbName != "AppSpedEvents";

            // Connections are cached process-wide, so every executor for the same name shares one
            // connection; when two racing constructors each open one, the second is closed again.
            if (Databases.ContainsKey(dbName) == false)
            {
                var databaseAccessProvider = new DatabaseAccessProvider(dbName);

                if (Databases.TryAdd(m_DbName, databaseAccessProvider) == false)
                    databaseAccessProvider.Dispose();
            }
        }

        #endregion Public Constructors

        #region Public Methods

        public void Execute(
             Expression<Action<DatabaseAccessProvider>> action,
             [CallerMemberName] string callerName = "")
        {
            // The flag is static, so LockDatabases on any executor turns Execute into a no-op on
            // every executor and every database.
            if (m_DbAccessLocked)
                return;

            try
            {
                // The expression is compiled again on each call before it runs against the shared
                // cached connection.
                action.Compile().Invoke(Databases[m_DbName]);
            }
            catch (Exception exception)
            {
                HandleException(exception, callerName);
            }
        }

        public T Execute<T>(
            Expression<Func<DatabaseAccessProvider, T>> action,
            [CallerMemberName] string callerName = "")
        {
            // Locked or failing calls return this default. For example, Execute<bool> yields
            // false, Execute<int> yields 0 and a reference type yields null.
            var result = default(T);

            if (m_DbAccessLocked)
                return result;

            try
            {
                result = action.Compile().Invoke(Databases[m_DbName]);
            }
            catch (Exception exception)
            {
                HandleException(exception, callerName);
            }

            return result;
        }

        public void LockDatabases()
        {
            m_DbAccessLocked = true;
        }

        public void UnlockDatabases()
        {
            m_DbAccessLocked = false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// callerName arrives explicitly from Execute, so the log names the DAL method that called
        /// Execute rather than Execute itself.
        /// </summary>
        private void HandleException(Exception ex, [CallerMemberName] string callerName = null)
        {
            if (m_ShouldLogExceptions)
                DependencyService.Get<IEventLogger>().Error(ex, callerName);
        }

        /// <summary>
        /// Empty, so disposing an executor leaves the cached connection open for the other
        /// executors that share it.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// One connection per database name for the lifetime of the process, shared by every
        /// executor created with that name.
        /// </summary>
        private static ConcurrentDictionary<string, DatabaseAccessProvider> Databases = new ConcurrentDictionary<string, DatabaseAccessProvider>();

        /// <summary>
        /// Volatile so that a lock set on one thread is seen by Execute calls on other threads.
        /// </summary>
        private static volatile bool m_DbAccessLocked;
        private string m_DbName;
        private bool m_ShouldLogExceptions;

        #endregion Private Fields
    }
}
