using System;
using EvlaTec.Extensions;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsGroupView
    {
        public EventsGroupView()
        {
            InitializeComponent();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await View.RunShrinkAnimation();

            // Passes null because this handler has no command parameter; it runs only after the
            // shrink animation finishes, so the animation plays before the next action starts.
            LaunchNextAction(null);
        }

        void LaunchNextAction(object parameter)
        {
            // A binding context that is not a ViewModelBase, or is null, makes the tap do nothing.
            var viewmodel = BindingContext as ViewModelBase;
            viewmodel?.NextActionCommand.Execute(parameter);
        }
    }
}
