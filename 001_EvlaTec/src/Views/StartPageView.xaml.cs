/*
 * Code-behind for a XAML page that is compiled ahead of time and derives from PageViewBase.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPageView : PageViewBase
    {
        public StartPageView()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
