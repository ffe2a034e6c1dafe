/*
 * Code-behind for a compiled XAML page: each size allocation first runs the base layout, then
 * passes the new width, height and _dsbMain to inherited orientation handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPageView : Base.PageViewBase
    {
        public OverviewPageView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            HandleOrientationChange(width, height, _dsbMain);
        }
    }
}
