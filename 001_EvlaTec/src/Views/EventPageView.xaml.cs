/*
 * Page code-behind whose constructor loads its XAML layout, which is compiled at build time.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPageView : PageViewBase
    {
        public EventPageView()
        {
            // Builds the XAML-declared elements; any member added later must run after this.
            InitializeComponent();
        }
    }
}
