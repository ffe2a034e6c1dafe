/*
 * Internal factory contract that also receives a ServiceAccessor when creating each result.
 */
using EvlaTec.Helpers;
using Xamarin.Forms;

namespace EvlaTec.Interfaces.Factories
{
    internal interface IViewModelFactory<TReturnValue, TParam>
    {        
        TReturnValue Create(TParam param, ServiceAccessor serviceAccessor);
    }
}
