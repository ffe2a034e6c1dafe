/*
 * Backs a popup that shows one photo passed in as raw image bytes, and clears it when the popup
 * closes.
 */
using System.IO;

using Xamarin.Forms;

using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Popups
{
    public class PhotoViewPageViewModel : PopupViewModelBase
    {
        private ImageSource _photo;

        public PhotoViewPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
        }

        public ImageSource Photo
        {
            get => _photo;
            set
            {
                _photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            // A non-null argument must be a byte array, and a null one keeps the current photo.
            // The stream factory makes a new MemoryStream over the same array each time the image
            // source calls it.
            if (argument != null)
            {
                var binary = (byte[]) argument;
                Photo = ImageSource.FromStream(() => new MemoryStream(binary));
            }

            base.OnNavigatedFrom(previousAction, argument);
        }

        protected override void PopupClosed()
        {
            // Clearing on close means a later null argument shows no photo rather than the old
            // one.
            Photo = null;
            base.PopupClosed();
        }
    }
}
