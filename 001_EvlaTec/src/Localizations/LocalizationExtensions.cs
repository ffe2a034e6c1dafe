namespace EvlaTec.Localizations
{
    public static class LocalizationExtensions
    {
        /// <summary>
        /// The text whose key is this string, in the current language.
        /// </summary>
        public static string GetString(this string key)
        {
            return DynamicResourceLoader.Instance[key];
        }
    }
}
