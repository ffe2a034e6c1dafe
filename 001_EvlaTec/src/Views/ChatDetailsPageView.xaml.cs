/*
 * Code-behind for a chat page that lists messages and keeps the newest one in view. It scrolls to
 * the last message when the page appears, and after a button click sends through the view model's
 * command, then scrolls after a short delay.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvlaTec.Controls;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatDetailsPageView : PageViewBase
    {
        public ChatDetailsPageView()
        {
            InitializeComponent();
        }


        public new ChatDetailsViewModel ViewModel
        {
            // Yields null when the binding context is some other type.
            get => BindingContext as ChatDetailsViewModel;
            set => BindingContext = value;
        }

        public async void ScrollListviewToEnd()
        {
            // Scrolling waits 100 ms, after the calling handler has already returned.
            await Task.Delay(100);
            // On an empty message list LastOrDefault passes null to ScrollTo.
            lstvMessages.ScrollTo(this.ViewModel.Messages.LastOrDefault(), ScrollToPosition.MakeVisible, true);
        }
        public async void ScrollListviewToEnd(ChatMessageViewModel chatMessage)
        {
            await Task.Delay(100);
            lstvMessages.ScrollTo(chatMessage, ScrollToPosition.MakeVisible, true);
        }
        protected override void OnAppearing()
        {
            lstvMessages.ScrollTo(this.ViewModel.Messages.LastOrDefault(), ScrollToPosition.End, false);
            base.OnAppearing();
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // ScrollListviewToEnd is async void, so this handler does not wait for the scroll.
            ViewModel.SendMessageCommand.Execute(null);
            ScrollListviewToEnd();
        }

    }
}
