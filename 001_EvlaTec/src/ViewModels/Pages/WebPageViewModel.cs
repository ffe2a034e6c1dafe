using EvlaTec.DataClasses;
using EvlaTec.Core.Common.Enumes;
using System.Windows.Input;
using Xamarin.Forms;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Pages
{
    /// <summary>
    /// View Model for WebPage View
    /// </summary>
    public class WebPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds a value that specifies if the Legal Notice Mode is enabled
        /// </summary>
        bool _isLegalNoticedEnabled;

        /// <summary>
        /// Holds the html string
        /// </summary>
        private string _html = "https://www.google.com";

        /// <summary>
        /// Initializes a new instance of the <see cref="WebPageViewModel"/> class.
        /// </summary>
        /// <param name="serviceAccessor">The service accessor.</param>
        public WebPageViewModel(ServiceAccessor serviceAccessor)
            : base(serviceAccessor)
        {
            this.Initialize();
        }

        /// <summary>
        /// Gets or sets the html.
        /// </summary>
        /// <value>
        /// The html.
        /// </value>
        public string Html
        {
            get { return this._html; }
            set
            {
                this._html = value;
                this.OnPropertyChanged(nameof (this.Html));
            }
        }

        /// <summary>
        /// Returns a value that specifies if the Legal Notice Mode is enabled
        /// </summary>
        /// <value>
        /// The Boolean Value.
        /// </value>
        public bool IsLegalNoticeModeEnabled
        {
            get { return this._isLegalNoticedEnabled; }
            private set
            {
                this._isLegalNoticedEnabled = value;
                this.OnPropertyChanged(nameof(this.IsLegalNoticeModeEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the confirm command.
        /// </summary>
        /// <value>
        /// The confirm command.
        /// </value>
        public ICommand ConfirmCommand { get; private set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Initializes the ViewModel with additional data.
        /// </summary>
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            // The back flag is always passed as false to the base, whatever value was given.
            base.OnNavigatedFrom(previousAction, argument, false);

            // Any other argument type keeps the previous mode and Html, which defaults to a web
            // address rather than markup.
            if (argument is WebViewModelParameter)
            {
                WebViewModelParameter parameter = argument as WebViewModelParameter;

                this.IsLegalNoticeModeEnabled = parameter.IsLegalNoticeEnabled;
                // In legal-notice mode the menu is disabled, so the user has to confirm or cancel.
                this.ToolbarViewModel.IsMenuButtonEnabled = !this.IsLegalNoticeModeEnabled;
                this.Html = parameter.Html;
            }
        }

        /// <summary>
        /// Initializes the model.
        /// </summary>
        private void Initialize()
        {
            this.ConfirmCommand = new Command (this.OnConfirm);
            this.CancelCommand = new Command(this.OnCancel);
        }

        /// <summary>
        /// Starts the Application.
        /// </summary>
        private void OnConfirm()
        {
            ServiceAccessor.ApplicationRuntimeManager.StartApplication();
        }

        /// <summary>
        /// Clears the data cache and goes back.
        /// </summary>
        private void OnCancel()
        {
            // The data cache is cleared before going back, so returning does not reuse data loaded
            // for this page.
            ServiceAccessor.WebApiBLL.ClearDatacache();
            GoBack();
        }
    }
}
