/*
 * Defines a Xamarin.Forms cell whose content is declared in its paired XAML, compiled at build
 * time.
 */
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationView : ViewCell
    {
        public StationView()
        {
            // Builds the XAML-declared content; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
