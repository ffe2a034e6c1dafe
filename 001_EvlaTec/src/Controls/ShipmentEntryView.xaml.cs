/*
 * Xamarin.Forms view that responds to a tap by playing a shrink animation and then opening
 * shipment details, but only when mainFrame is bound to a ShipmentViewModel whose shipment is
 * cached.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvlaTec.ViewModels.Controls;
using EvlaTec.Extensions;
using EvlaTec.Helpers;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipmentEntryView : ContentView
    {
        
        public ShipmentEntryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields null when mainFrame has no binding context or when that context is not a
        /// ShipmentViewModel.
        /// </summary>
        private ShipmentViewModel ViewModel
        {
            get
            {
                if(mainFrame.BindingContext == null)
                {
                    return null;
                }
                return mainFrame.BindingContext as ShipmentViewModel;
            }
        }

        async void OnEntryTapped(object sender, System.EventArgs e)
        {
            if (this.ViewModel != null && this.ViewModel.IsShipmentCached)
            {
                // Awaited so the details open only after the animation completes.
                await this.RunShrinkAnimation();
                LaunchDetails();
            }
        }

        private void LaunchDetails()
        {
            if (this.ViewModel != null)
            {
                // The command is executed with a null parameter.
                this.ViewModel.OpenDetailsCommand.Execute(null);
            }
        }
    }
}
