/*
 * Where a result came from. None aliases Undefined and SQLite_Database aliases Database, so the
 * values run from 0 to 7.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum OperationResultSource
    {
        Undefined,
        None = Undefined,
        Database,
        SQLite_Database = Database,
        Cache,
        Local,
        Remote,
        WebApiRead,
        BusinessLogic,
        Exception
    }
}
