/*
 * Generic factory contract that creates a value from one parameter, plus a host exposing a
 * settable factory.
 */
namespace EvlaTec.Interfaces.Factories
{
    public interface IFactoryHost<TReturnValue, TParam>
    {
        IFactory<TReturnValue, TParam> Factory { get; set; }
    }

    public interface IFactory<TReturnValue, TParam>
    {
        TReturnValue Create(TParam param);
    }
}
