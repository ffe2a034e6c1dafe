/*
 * Contract for types that can scroll to a given ViewModelBase.
 */
using EvlaTec.ViewModels.Base;

namespace EvlaTec.Interfaces.ViewModels
{
    public interface IScrollable
    {
        void ScrollTo(ViewModelBase viewModel);
    }
}
