/*
 * Code-behind for a XAML-defined page that builds its compiled markup on construction.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePageView : PageViewBase
    {
        public LanguagePageView()
        {
            // Named elements from the XAML are unset until this call runs.
            InitializeComponent();
        }
    }
}
