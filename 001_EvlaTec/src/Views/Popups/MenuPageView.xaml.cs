/*
 * Code-behind for a popup page whose layout is built from XAML compiled at build time.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPageView : PopupPageViewBase
    {
        public MenuPageView()
        {
            InitializeComponent();
        }
    }
}
