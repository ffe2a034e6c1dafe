/*
 * Xamarin.Forms page on the shared page base, with its layout from compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalTablesPage : global::EvlaTec.Views.Base.PageViewBase {
        public ExternalTablesPage() {
            // Without this call the controls declared in XAML are never created.
            this.InitializeComponent();
        }
    }
}
