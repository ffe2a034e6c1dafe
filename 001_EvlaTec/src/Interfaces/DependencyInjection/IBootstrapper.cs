/*
 * Contract for loading registrations and exposing the resulting Autofac Container.
 */
using Autofac;

namespace EvlaTec.Interfaces.DependencyInjection
{
    public interface IBootstrapper
    {
        IContainer Container { get; }
        void Load();
    }
}
