namespace EvlaTec.Core.Interfaces.Helpers
{
    /// <summary>
    /// A platform culture string such as "en-US" or "gsw_CH" split into its language part.
    /// </summary>
    public class PlatformCulture
    {
        public string LanguageCode { get; }

        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }
    }
}
