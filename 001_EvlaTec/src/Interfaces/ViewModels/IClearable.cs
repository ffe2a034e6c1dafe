
/*
 * Internal contract for objects whose state is reset by Clear.
 */
namespace EvlaTec.Interfaces.ViewModels
{
    internal interface IClearable
    {
        void Clear();
    }
}
