using System.IO;
using EvlaTec.ViewModels.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// Thumbnail of one taken photo with its name; tapping opens it, the button deletes it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoView : ContentView
    {
        public PhotoView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var photo = (BindingContext as PhotoViewModel)?.Photo;
            imgPhoto.Source = photo == null ? null : ImageSource.FromStream(() => new MemoryStream(photo));
        }
    }
}
