/*
 * Class-level attribute that tags an entity type with a database name, kept in DatabaseName.
 */
using System;

namespace EvlaTec.Core.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DatabaseMappingAttribute : Attribute
    {
        public string DatabaseName { get; }

        public DatabaseMappingAttribute(string tableName) => DatabaseName = tableName;
    }
}
