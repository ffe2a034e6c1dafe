/*
 * Popup page whose layout is declared in XAML compiled at build time; shared popup behaviour comes
 * from PopupPageViewBase.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvlaTec.Views.Base;
using EvlaTec.Localizations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms.Internals;

namespace EvlaTec.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MessageBox : PopupPageViewBase
    {
        public MessageBox()
        {
            // Builds the XAML-declared elements; fields for named elements stay null until this
            // call.
            this.InitializeComponent();
        }
    }
}
