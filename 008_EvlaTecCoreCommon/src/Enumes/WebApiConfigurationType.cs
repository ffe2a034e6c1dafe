/*
 * Web API configuration kinds: Standard 0 (alias Default) and Custom 1.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum WebApiConfigurationType
    {
        Standard = 0,
        Default = Standard,
        Custom = 1
    }
}
