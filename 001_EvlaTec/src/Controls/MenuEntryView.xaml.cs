/*
 * Menu cell whose EntryNameTapped handler plays a short press animation, shrinking its label and
 * icon to 80% and then restoring them.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuEntryView : CustomizableViewCell
    {
        public MenuEntryView()
        {
            InitializeComponent();
        }

        private async void EntryNameTapped(object sender, EventArgs e)
        {
            await RunControlAnimation();
        }

        private async Task RunControlAnimation()
        {
            // Each ScaleTo is awaited, so the steps run one after another and the whole sequence
            // takes about 500 ms: four 100 ms scales plus the 100 ms pause.
            await lblEntryName.ScaleTo(0.8, 100, Easing.Linear);
            await imgActionIcon.ScaleTo(0.8, 100, Easing.Linear);

            await Task.Delay(100);

            await lblEntryName.ScaleTo(1, 100, Easing.Linear);
            await imgActionIcon.ScaleTo(1, 100, Easing.Linear);
        }
    }
}
