/*
 * Code-behind for a popup page derived from PopupPageViewBase, with its XAML compiled at build
 * time.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebAPIConfiguratorPageView : Base.PopupPageViewBase
    {
        public WebAPIConfiguratorPageView()
        {
            // Builds the page's elements from its XAML, so none exist before this call.
            InitializeComponent();
        }
    }
}
