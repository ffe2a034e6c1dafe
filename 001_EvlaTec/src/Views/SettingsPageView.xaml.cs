using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageView : Base.PageViewBase
    {
        public SettingsPageView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Saves first, then defers to the base back handling; BindingContext must be a
        /// SettingsPageViewModel.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((SettingsPageViewModel)BindingContext).SaveDataCommand.Execute(null);
            return base.OnBackButtonPressed();
        }
    }
}
