/*
 * Load builds an Autofac container with nothing registered and exposes it through Container, which
 * is null until Load runs.
 */
using EvlaTec.Interfaces.DependencyInjection;

using Autofac;

namespace EvlaTec.Modules
{
    public class Bootstrapper : IBootstrapper
    {
        public IContainer Container { get; private set; }

        public void Load()
        {
            var builder = new ContainerBuilder();
            Container = builder.Build();
        }
    }
}
