/*
 * Popup page with no code-behind logic beyond loading its build-time compiled XAML; everything
 * else comes from PopupPageViewBase.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvlaTec.Localizations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms.Internals;
using EvlaTec.Views.Base;

namespace EvlaTec.Views.Popups
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhotoViewerPageView : PopupPageViewBase
    {
		public PhotoViewerPageView ()
		{
            // Creates the page's XAML content during construction.
            this.InitializeComponent ();
        }
	}
}
