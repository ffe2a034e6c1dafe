/*
 * Xamarin.Forms page that, on every size change, hands the new width, height and the XAML-named
 * _dsbMain element to the base class's orientation handler.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingPageView : PageViewBase
    {
        public PendingPageView()
        {
            // Loads the XAML and assigns named fields such as _dsbMain, which OnSizeAllocated
            // later reads.
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width,
                                                double height)
        {
            base.OnSizeAllocated(width, height);

            HandleOrientationChange(width, height, _dsbMain);
        }
    }
}
