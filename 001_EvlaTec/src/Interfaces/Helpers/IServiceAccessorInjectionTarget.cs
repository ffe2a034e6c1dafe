/*
 * Contract for types that are handed a ServiceAccessor through their Initialize method.
 */
using EvlaTec.Helpers;

namespace EvlaTec.Interfaces.Helpers
{
    public interface IServiceAccessorInjectionTarget
    {
        void Initialize(ServiceAccessor accessor);
    }
}
