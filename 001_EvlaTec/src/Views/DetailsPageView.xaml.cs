using EvlaTec.Controls;
using EvlaTec.Core.Common.Config;
using EvlaTec.Core.Common.Helpers;
using EvlaTec.Core.Interfaces.Services;
using EvlaTec.Core.Services;
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static EvlaTec.Core.Common.Config.Enums;

namespace EvlaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailsPageView : PageViewBase
	{

		public DetailsPageView()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Runs on every resize or rotation, so the dashboard is re-adapted each time.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			// The base call comes first so the page's layout is set before the dashboard adapts.
			base.OnSizeAllocated(width, height);
			HandleOrientationChange(width, height, _dsbhMain);
		}
	}
}
