/*
 * Code-behind for a compiled XAML chat page that exposes its binding context as a typed view
 * model.
 */
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPageView : Base.PageViewBase
    {
        public ChatPageView()
        {
            InitializeComponent();
        }

        public ChatPageViewModel ViewModel
        {
            // Yields null when the binding context is unset or holds another type.
            get { return BindingContext as ChatPageViewModel; }
            set { BindingContext = value; }
        }
    }
}
