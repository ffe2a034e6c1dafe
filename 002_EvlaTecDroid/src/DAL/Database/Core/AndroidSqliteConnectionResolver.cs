/*
 * Places a SQLite database file with the given name in the app's Personal folder, which on Android
 * is the app's private files directory.
 */
using EvlaTec.Core.DAL.Database.Core.Interfaces;
using System;
using System.IO;

namespace EvlaTec.Droid.DAL.Database.Core
{
    public class AndroidSqliteConnectionResolver : ISqliteConnectionResolver
    {
        public string GetDatabasePath(string databaseName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), databaseName);
        }
    }
}
