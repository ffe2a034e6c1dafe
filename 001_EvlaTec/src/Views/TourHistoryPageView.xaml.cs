/*
 * XAML-compiled page that builds its UI from markup and, on every size allocation, hands the new
 * dimensions and _dsbMain to inherited orientation handling.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourHistoryPageView : PageViewBase
    {
        public TourHistoryPageView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The base call runs before the orientation handling.
            base.OnSizeAllocated(width, height);
            HandleOrientationChange(width, height, _dsbMain);
        }
    }
}
