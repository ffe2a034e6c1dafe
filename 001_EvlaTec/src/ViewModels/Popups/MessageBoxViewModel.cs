/*
 * Backs a generic message box popup with a title, a message and a single accept button.
 * OnNavigatedFrom turns an AppSpedMessageBoxParameter into three FormattedStrings. Each one
 * prefers its plain-text field and falls back to its preformatted counterpart. The accept button
 * closes the popup.
 */
using System.Windows.Input;
using Xamarin.Forms;

using EvlaTec.DataClasses;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Popups
{
    public class MessageBoxViewModel : PopupViewModelBase
    {
        private FormattedString _formattedMessage;
        private FormattedString _formattedTitle;
        private FormattedString _formattedButtonText;
        /// <summary>
        /// Last parameter received, exposed through Parameter. It keeps the previous value when an
        /// argument of another type arrives.
        /// </summary>
        private AppSpedMessageBoxParameter _parameter;

        public MessageBoxViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        public AppSpedMessageBoxParameter Parameter => _parameter;

        public FormattedString FormattedMessage
        {
            get => _formattedMessage;
            set
            {
                _formattedMessage = value;
                OnPropertyChanged(nameof(FormattedMessage));
            }
        }

        public FormattedString FormattedTitle
        {
            get => _formattedTitle;
            set
            {
                _formattedTitle = value;
                OnPropertyChanged(nameof(FormattedTitle));
            }
        }

        public FormattedString FormattedButtonText
        {
            get => _formattedButtonText;
            set
            {
                _formattedButtonText = value;
                OnPropertyChanged(nameof(FormattedButtonText));
            }
        }

        public ICommand AcceptCommand { get; private set; }

        public void Initialize()
        {
            AcceptCommand = new Command(ClosePopup);
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            // Base handling runs first, whatever the argument's type.
            base.OnNavigatedFrom(previousAction, argument);

            // Any other argument, including null, keeps the previous texts.
            if (argument is AppSpedMessageBoxParameter == false)
            {
                return;
            }

            _parameter = (AppSpedMessageBoxParameter) argument;

            FormattedMessage = GenerateFormattedString(_parameter.Message, _parameter.FormattedMessage, false);
            FormattedTitle = GenerateFormattedString(_parameter.Title, _parameter.FormattedTitle, true);
            FormattedButtonText = GenerateFormattedString(_parameter.ButtonText, _parameter.FormattedButtonText, false);
        }

        private async void ClosePopup()
        {
            await ServiceAccessor.NavigationManager.ClosePopup(PopupNavigationAction.CloseMessageBox, true);
        }

        private static FormattedString GenerateFormattedString(string text, FormattedString formattedString,
            bool isTitle)
        {
            // Plain text wins: the preformatted value is used only when text is null or empty, and
            // it is then returned as given, possibly null.
            if (string.IsNullOrEmpty(text)) {
                return formattedString;
            }

            // Titles are white, while other texts take the application resource ShipmentTextColor,
            // which must exist and hold a Color for the cast.
            var color = isTitle ? Color.White : (Color)Application.Current.Resources["ShipmentTextColor"];

            var result = new FormattedString();

            // Example: text "OK" with isTitle false gives one span "OK" in that resource color.
            result.Spans.Add(new Span
            {
                Text = text,
                ForegroundColor = color
            });

            return result;
        }
    }
}
