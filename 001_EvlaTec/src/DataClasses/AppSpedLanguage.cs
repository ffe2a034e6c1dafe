/*
 * Pairs a language's display name with its key; only the constructor sets them.
 */
namespace EvlaTec.DataClasses
{
    public class AppSpedLanguage 
    {
        public AppSpedLanguage(string name, string key)
        {
            Name = name;
            Key = key;
        }
        public string Name { get;private set; }
        public string Key { get; private set; }
    }
}
