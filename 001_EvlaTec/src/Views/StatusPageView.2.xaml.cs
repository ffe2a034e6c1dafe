using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusPageView : Base.PageViewBase
    {
        /// <summary>
        /// Page is built from the compiled StatusPageView XAML.
        /// </summary>
        public StatusPageView()
        {
            // Must run first; it creates every control the XAML declares.
            InitializeComponent();
        }
    }
}
