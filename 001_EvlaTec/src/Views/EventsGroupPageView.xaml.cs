/*
 * Code-behind for a XAML page based on PageViewBase, whose constructor only builds the page from
 * its compiled markup.
 */
using EvlaTec.Controls;
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace EvlaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventsGroupPageView : PageViewBase
	{
		public EventsGroupPageView()
		{	
			// Builds the controls declared in the XAML; named elements stay null until this call
			// returns.
			InitializeComponent();
		}		
	}
}
