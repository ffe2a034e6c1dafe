/*
 * Declares an Autofac module that adds no registrations of its own.
 */
namespace EvlaTec.Modules
{
    using Autofac;
    using EvlaTec.Core.BLL;

    public class BusinessLogicModule : Module
    {

    }
}
