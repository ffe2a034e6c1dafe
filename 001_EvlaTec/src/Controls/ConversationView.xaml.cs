using System;
using EvlaTec.Extensions;
using EvlaTec.ViewModels.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// One row of the chat list; a tap opens the conversation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationView : ViewCell
    {
        public ConversationView()
        {
            InitializeComponent();
        }

        private async void OnConversationTapped(object sender, EventArgs e)
        {
            await View.RunShrinkAnimation();
            (BindingContext as ConversationViewModel)?.OpenDetailsCommand.Execute(null);
        }
    }
}
