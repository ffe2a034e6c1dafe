/*
 * Contract for a component that is set up by Initialize and reports this through IsInitialized.
 */
namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface IAssemblyInitializer
    {
        bool IsInitialized { get; }

        void Initialize();
    }
}
