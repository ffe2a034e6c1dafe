/*
 * A list cell whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatMessage : CustomizableViewCell
    {
        public ChatMessage()
        {
            // Builds the views declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
