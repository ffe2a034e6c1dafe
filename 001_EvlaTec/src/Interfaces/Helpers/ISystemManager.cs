namespace EvlaTec.Interfaces.Helpers
{
    public interface ISystemManager : IServiceAccessorInjectionTarget
    {
        /// <summary>
        /// Base and platform versions are reported as separate numbers. The minimum supported
        /// version is requested for one or the other through isBase.
        /// </summary>
        double GetBaseApplicationVersion();
        double GetPlatformApplicationVersion();

        /// <summary>
        /// Versão mínima suportada pelo webservice
        /// </summary>
        /// <param name="appVersion"></param>
        double GetMinimumApplicationSupportedVersion(bool appVersion);

        string GetApplicationVersion();
    }
}
