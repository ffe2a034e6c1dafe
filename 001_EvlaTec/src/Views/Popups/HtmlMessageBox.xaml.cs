/*
 * Mirrors the view model's Message and URLName values into two text spans each time the view model
 * raises PropertyChanged for either property. The constructor subscribes and Dispose unsubscribes,
 * so updates arrive only between those calls.
 */
using System.ComponentModel;
using EvlaTec.ViewModels.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HtmlMessageBox : EvlaTec.Views.Base.PopupPageViewBase
    {
        public HtmlMessageBox(PopupViewModelBase viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            // ViewModel must be assigned before the subscription below, since the handler is
            // attached through it.
            ViewModel = viewModel;

            ViewModel.PropertyChanged += ViewModelPropertyChanged;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshData(e.PropertyName);
        }

        private void RefreshData(string propertyName)
        {
            // Any view model other than HtmlMessageBoxViewModel leaves both spans unchanged.
            if (ViewModel is HtmlMessageBoxViewModel viewModel)
            {
                switch (propertyName)
                {
                    case nameof(viewModel.Message):
                        spnMessage.Text = viewModel.Message;
                        break;
                    case nameof(viewModel.URLName):
                        spnURLName.Text = viewModel.URLName;
                        break;
                }
            }
        }

        public override void Dispose()
        {
            // Removes the constructor's handler, so later changes no longer reach this page.
            ViewModel.PropertyChanged -= ViewModelPropertyChanged;

            base.Dispose();
        }
    }
}
