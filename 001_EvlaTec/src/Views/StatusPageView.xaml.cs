using AppSped.Effects;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusPageView : Base.PageViewBase
    {
        public StatusPageView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Returning from a photo only restores touch handling, so the drawn signature
            // survives. Otherwise the pad starts fresh.
            if (!((StatusPageViewModel)(object)ViewModel).IsPhotoTakingInProgress)
            {
                spadSignature.Initialize();
            }
            else
            {
                spadSignature.AddTouchEffects();
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // While a photo is taken, only touch handling pauses and the signature is kept.
            // Otherwise the pad is released.
            if(!((StatusPageViewModel)(object)ViewModel).IsPhotoTakingInProgress)
            {
                spadSignature.Dispose();
            }
            else
            {
                spadSignature.RemoveTouchEffects();
            }

            base.OnDisappearing();
        }
    }
}
