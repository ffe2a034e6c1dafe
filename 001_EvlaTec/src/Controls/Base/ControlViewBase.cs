/*
 * Base view whose LaunchNextAction runs the bound ViewModelBase's NextActionCommand with a
 * parameter, and does nothing when the binding context is any other type.
 */
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.Controls.Base
{
    public class ControlViewBase : ContentView
    {        
        protected void LaunchNextAction(object parameter)
        {
            if (BindingContext is ViewModelBase viewModelBase)
                viewModelBase.NextActionCommand.Execute(parameter);
        }
    }
}
