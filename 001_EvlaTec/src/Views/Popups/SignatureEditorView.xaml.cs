/*
 * Popup page whose signature pad is initialized each time the page appears and disposed each time
 * it disappears.
 */
using EvlaTec.Views.Base;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignatureEditorView : PopupPageViewBase
	{
		public SignatureEditorView()
		{
			this.InitializeComponent();
		}

		protected override void OnAppearing()
		{
			this.spadSignature.Initialize();

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			// Paired with Initialize in OnAppearing, so reopening the popup sets the pad up again.
			this.spadSignature.Dispose();

			base.OnDisappearing();
		}
	}
}
