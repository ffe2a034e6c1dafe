/*
 * Declares a contract for getting the storage path of a named SQLite database.
 */
namespace EvlaTec.Core.DAL.Database.Core.Interfaces
{
    public interface ISqliteConnectionResolver
    {
        string GetDatabasePath(string databaseName);
    }
}
