/*
 * SQLite connection whose file path is resolved from a database name by a platform-registered
 * resolver. It opens read-write, creates the file when it is absent, serializes access across
 * threads and stores DateTime values as ticks.
 */
using EvlaTec.Core.DAL.Database.Core.Interfaces;
using SQLite;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Database.Core.Provider
{
    public class DatabaseAccessProvider : SQLiteConnection
    {
        private static ISqliteConnectionResolver ConnectionResolver;

        static DatabaseAccessProvider()
        {
            // The resolver is fetched once per process, on first use of the type, and shared by
            // every connection.
            ConnectionResolver = DependencyService.Get<ISqliteConnectionResolver>();
        }

        public DatabaseAccessProvider(string dbName) : base(
            databasePath: ConnectionResolver.GetDatabasePath(dbName),
            openFlags:
                SQLiteOpenFlags.ReadWrite |
                SQLiteOpenFlags.Create |
                SQLiteOpenFlags.FullMutex,
            storeDateTimeAsTicks: true)
        {
            // Write-ahead logging lets readers proceed while another connection writes. The
            // 60-second busy timeout makes a locked database wait before a call fails.
            EnableWriteAheadLogging();

            BusyTimeout = new TimeSpan(hours: 0, minutes: 0, seconds: 60);
        }
    }
}
