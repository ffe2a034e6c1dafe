/*
 * Code-behind for a compiled XAML page that only loads its markup.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPageView : PageViewBase
    {
        /// <summary>
        /// Builds the controls declared in the page's XAML.
        /// </summary>
        public WebPageView() => InitializeComponent();
    }
}
