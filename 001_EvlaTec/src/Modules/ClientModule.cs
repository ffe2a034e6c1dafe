/*
 * Declares an Autofac module with an empty body and no registrations.
 */
namespace EvlaTec.Modules
{
    using Autofac;

    public class ClientModule : Module
    {
    }
}
