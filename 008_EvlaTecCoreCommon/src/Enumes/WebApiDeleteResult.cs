/*
 * Two delete outcomes for web API configurations, numbered 0 and 1.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum WebApiDeleteResult
    {
        DeletingCurrentWebApi,
        DeletingStandardConfig
    }
}
