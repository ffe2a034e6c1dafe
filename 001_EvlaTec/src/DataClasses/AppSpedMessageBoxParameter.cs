/*
 * Holds message box texts in two forms: a plain string for message, title and button, and a
 * FormattedString for each.
 */
namespace EvlaTec.DataClasses
{
    using Xamarin.Forms;
    public class AppSpedMessageBoxParameter 
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public string ButtonText { get; set; }
        public FormattedString FormattedMessage { get; set; }
        public FormattedString FormattedTitle { get; set; }
        public FormattedString FormattedButtonText { get; set; }
    }
}
