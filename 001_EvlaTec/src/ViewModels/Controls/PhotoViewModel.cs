/*
 * Wraps one document photo's bytes and name for display, copying the document type id from its
 * parent at construction. Its two commands open the bytes in an image popup through the parent's
 * navigation manager, or remove this item from the parent's Photos collection.
 */
using System;
using System.Windows.Input;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.Models.Pages;
using EvlaTec.Core.Common.Tools;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    public class PhotoViewModel : IDisposable
    {
        private DocumentViewModel _parent;

		private int _docTypeId;
		public int DocTypeId { get { return _docTypeId; } }

		private byte[] _photo;
		public byte[] Photo { get { return _photo; } }

		/// <summary>
		/// Re-encodes the whole byte array on every read; nothing is cached.
		/// </summary>
		public string PhotoBase64 { get { return Convert.ToBase64String(Photo); } }


		private string _name = string.Empty;
		public string Name { get { return _name; } }


        public ICommand DeletePhotoCommand { private set; get; }
		public ICommand OpenPhotoCommand { private set; get; }

		public PhotoViewModel(DocumentViewModel parent, byte[] photo, string name)
		{
			_parent = parent;
			_name = name;
            _photo = photo;
			// Read once here, so DocTypeId keeps the parent's value from construction time.
			_docTypeId = parent.DocTypeId;
			Initialize();
		}

		private void Initialize()
		{
			OpenPhotoCommand = new Command(OpenPhoto);
			DeletePhotoCommand = new Command(DeletePhoto);
		}

		private async void OpenPhoto()
		{
			await _parent.NavigationManager.GoToPopupAction(PopupNavigationAction.ImagePopup, Photo, NavigationAction.PushAsync);
        }

		private void DeletePhoto()
		{
			_parent.Photos.Remove(this);
		}

		public void Dispose()
		{
			_photo = null;
		}
	}
}
