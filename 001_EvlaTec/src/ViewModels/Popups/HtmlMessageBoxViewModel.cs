/*
 * Backs a popup that shows a title, a message and a link the user can open in the system browser,
 * plus a button that dismisses it. Content arrives only through OnNavigatedFrom with a
 * MessageWithURL argument.
 */
using System;
using System.Windows.Input;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Popups
{
    public class HtmlMessageBoxViewModel : PopupViewModelBase
    {
        public HtmlMessageBoxViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string URLName { get; private set; }
        public string URL { get; private set; }
        public ICommand OpenURLCommand { get; private set; }
        public ICommand AcceptCommand { get; private set; }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            // Any other argument leaves the previous content in place. The properties have private
            // setters that raise no notification, so each change is announced explicitly below.
            if (argument is MessageWithURL messageWithURL)
            {
                Title = messageWithURL.Title;
                Message = $"{messageWithURL.Message}{Environment.NewLine}{Environment.NewLine}";
                URL = messageWithURL.URL;
                URLName = messageWithURL.URLName;

                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(URLName));
                OnPropertyChanged(nameof(URL));
            }
        }

        private void Initialize()
        {
            OpenURLCommand = new Command(OpenURL);
            AcceptCommand = new Command(Close);
        }

        private void OpenURL()
        {
            // URL must be an absolute URI, because the Uri constructor throws on null or relative
            // text.
            Device.OpenUri(new Uri(URL));
        }

        private void Close()
        {
            ServiceAccessor.NavigationManager.ClosePopup(PopupNavigationAction.CloseHtmlMessageBox, true);
        }
    }
}
