/*
 * A list cell that, when tapped, plays a shrink animation on its view and then executes its
 * ViewModelBase binding context's NextActionCommand with a null parameter.
 */
using EvlaTec.Extensions;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventView : ViewCell
    {
        public EventView()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Awaiting the animation means the command runs only after the shrink has finished.
            await this.View.RunShrinkAnimation();
            this.LaunchNextAction(null);
        }

        /// <summary>
        /// When the binding context is not a ViewModelBase, the null-conditional call makes the tap
        /// do nothing.
        /// </summary>
        private void LaunchNextAction(object parameter)
        {
            (this.BindingContext as ViewModelBase)?.NextActionCommand.Execute(parameter);
        }
    }
}
