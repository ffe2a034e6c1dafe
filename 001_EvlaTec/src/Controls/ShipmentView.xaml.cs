/*
 * A list cell whose layout is loaded from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipmentView : ViewCell
    {
        public ShipmentView()
        {
            // Builds the views declared in the XAML.
            InitializeComponent();
        }
    }
}
