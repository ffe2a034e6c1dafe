/*
 * Code-behind for the main page that, whenever the page is resized, passes the new width, height
 * and the _dsbMain element to HandleOrientationChange.
 */
using EvlaTec.DataClasses;
using EvlaTec.Localizations;
using EvlaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageView : Base.PageViewBase
    {
        private AppSpedTheme m_Theme;

        public MainPageView()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs after the base call, so the page has already taken its new size when this
            // handler gets the width and height.
            HandleOrientationChange(width, height, _dsbMain);
        }
    }
}
