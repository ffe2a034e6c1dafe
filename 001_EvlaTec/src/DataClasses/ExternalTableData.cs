/*
 * Describes one external table entry: an untyped Type, a numeric Id, a value, a name and a
 * required flag.
 */
namespace EvlaTec.DataClasses
{
    public class ExternalTableData
    {
        public object Type { get; set; }
        public int Id { get; set; }
        public string Value { get; set; }
        public string Name { get; set; }
        public bool IsRequired { get; set; }
    }
}
