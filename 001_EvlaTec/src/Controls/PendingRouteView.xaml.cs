/*
 * A list cell that holds a bindable Command and CommandParameter. A tap awaits the shrink
 * animation on the cell's view and then executes the command with that parameter.
 */
using System;
using System.Windows.Input;
using EvlaTec.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// One pending tour; a tap runs Command with CommandParameter (the tour's view model).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRouteView : ViewCell
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PendingRouteView), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PendingRouteView), null);

        public PendingRouteView()
        {
            InitializeComponent();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private async void OnRouteTapped(object sender, EventArgs e)
        {
            await View.RunShrinkAnimation();
            // With a null Command the tap only animates. The command runs after the animation
            // finishes, not at the moment of the tap.
            Command?.Execute(CommandParameter);
        }
    }
}
