using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Enums;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Pages;
using Plugin.Media.Abstractions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using AppSpedCore.Interfaces.Entities.Shipment;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// Represents a Document that contains photos of a shipment.
    /// </summary>
    public class DocumentViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds an instance of <see cref="ShipmentWorkflowPhotoSettingsEntity"/> containing the information about a document.
        /// </summary>
        private ShipmentWorkflowPhotoSettingsEntity _documentEntity;

        /// <summary>
        /// Holds an instance of <see cref="PhotoViewModel"/> containing photos which were taken for a shipment.
        /// </summary>
        private ObservableCollection<PhotoViewModel> _photos;

        /// <summary>
        /// Holds an instance of <see cref="StatusPageViewModel"/> which contains this instance of <see cref="DocumentViewModel"/>
        /// </summary>
        private StatusPageViewModel _parent;

        /// <summary>
        /// Holds an instance that can specifies if a document has a specific state
        /// </summary>
        private bool _hasDocumentState;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="documentEntity">The document entity.</param>
        public DocumentViewModel(StatusPageViewModel parent, ShipmentWorkflowPhotoSettingsEntity documentEntity)
        {
            this.Initialize(parent, documentEntity);
        }

        #endregion

        #region Properties

        public INavigationManager NavigationManager { get; private set; }

        /// <summary>
        /// Gets or sets an instance of <see cref="ShipmentWorkflowPhotoSettingsEntity"/> containing document information.
        /// </summary>
        /// <value>
        /// The document entity.
        /// </value>
        public ShipmentWorkflowPhotoSettingsEntity DocumentEntity
        {
            get { return this._documentEntity; }
            set
            {
                this._documentEntity = value;
                this.OnPropertyChanged(nameof(this.Name));
                this.OnPropertyChanged(nameof(this.RequiredPhotoCount));
            }
        }

        /// <summary>
        /// Gets or sets an instance of <see cref="PhotoViewModel"/> containing the photos taken for a shipment.
        /// </summary>
        /// <value>
        /// The shipment photos.
        /// </value>
        public ObservableCollection<PhotoViewModel> Photos
        {
            get { return this._photos; }
            set
            {
                this._photos = value;
                this.OnPropertyChanged(nameof(this.Photos));
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            // Falls back to the numeric type id when there is no type name; a null DocumentEntity
            // still throws here.
            get { return (this.DocumentEntity?.DocTypeName == null) ? this.DocumentEntity.DocTypeId.ToString() : this.DocumentEntity.DocTypeName; }
        }

        /// <summary>
        /// Gets the type of the document.
        /// </summary>
        /// <value>
        /// The type of the document.
        /// </value>
        public int DocTypeId
        {
            get
            {
                var docId = -1;

                // A missing entity or a type id of 0 both become -1.
                if (this.DocumentEntity != null && this.DocumentEntity.DocTypeId != 0)
                {
                    docId =this.DocumentEntity.DocTypeId;
                }

                return docId;
            }
        }

        /// <summary>
        /// Gets the required photo count.
        /// </summary>
        /// <value>
        /// The required photo count.
        /// </value>
        public int? RequiredPhotoCount
        {
            get { return this.DocumentEntity?.NumberOfPhotos; }
        }

        /// <summary>
        /// Gets the is photo required value.
        /// </summary>
        /// <value>
        /// true or false if photo is required
        /// </value>
        public bool IsPhotoRequired
        {
            get { return DocumentEntity?.IsPhotoRequired ?? false; }
        }

        /// <summary>
        /// False once the photos reach the required count, which disables adding more.
        /// </summary>
        public bool IsNumberOfPhotosNotExceeded
        {
            get { return RequiredPhotoCount == null || Photos.Count < RequiredPhotoCount; }
        }

        /// <summary>
        /// Gets or sets a value that specifies if a document has a specific state
        /// </summary>
        /// <value>
        /// The boolean value.
        /// </value>
        public bool HasDocumentState
        {
            get { return this._hasDocumentState; }
            set
            {
                this._hasDocumentState = value;
                this.OnPropertyChanged(nameof(this.HasDocumentState));
            }
        }

        /// <summary>
        /// Gets or sets the take load picture from gallery command.
        /// </summary>
        /// <value>
        /// The take load picture from gallery command.
        /// </value>
        public ICommand LoadPictureFromGalleryCommand { get; private set; }

        /// <summary>
        /// Gets or sets the take picture command.
        /// </summary>
        /// <value>
        /// The take picture command.
        /// </value>
        public ICommand TakePictureCommand { get; private set; }

        /// <summary>
        /// Gets or sets the delete picture command.
        /// </summary>
        /// <value>
        /// The delete picture command.
        /// </value>
        public ICommand DeletePictureCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the specified parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="documentEntity">The document entity.</param>
        private void Initialize(StatusPageViewModel parent, ShipmentWorkflowPhotoSettingsEntity documentEntity)
        {
            this._parent = parent;
            this._photos = new ObservableCollection<PhotoViewModel>();
            this._photos.CollectionChanged += (sender, e) => this.OnPropertyChanged(nameof(this.IsNumberOfPhotosNotExceeded));
            this.NavigationManager = parent.ServiceAccessor.NavigationManager;
            // The setter raises Name and RequiredPhotoCount, which must be valid before the state
            // lookup below uses DocTypeId.
            this.DocumentEntity = documentEntity;

            this.LoadPictureFromGalleryCommand = new Command(this.LoadPictureFromGallery);
            this.TakePictureCommand = new Command(this.TakePicture);
            // A null state means no document state is stored for this type, so HasDocumentState
            // becomes false.
            IShipmentDocumentStateEntity state = this._parent.ServiceAccessor.ShipmentDocumentStateBLL.GetDocumentState(DocTypeId);
            this.HasDocumentState = state != null;
        }

        /// <summary>
        /// Takes the picture.
        /// </summary>
        private async void TakePicture()
        {
            // The flag is set before the camera opens and cleared in AddPicture, or below when
            // the photo is cancelled.
            this._parent.IsPhotoTakingInProgress = true;

            //Get Photo
            var photo = await this._parent.ServiceAccessor.PhotoHelper.TakePhotoAsync();

            //Add Photo
            if (photo != null)
            {
                // Prefers the album path and falls back to the temporary file path for the name.
                this.AddPicture(photo, (photo.AlbumPath != null) ? photo.AlbumPath : photo.Path);
            }
            else
            {
                this._parent.IsPhotoTakingInProgress = false;
            }
        }

        /// <summary>
        /// Loads the picture from gallery.
        /// </summary>
        private async void LoadPictureFromGallery()
        {
            this._parent.IsPhotoTakingInProgress = true;

            //Get Photo
            var photo = await this._parent.ServiceAccessor.PhotoHelper.OpenPhotoAsync();

            //Add Photo
            if (photo != null)
            {
                // A gallery pick always uses AlbumPath, which may be null.
                this.AddPicture(photo, photo.AlbumPath);
            }
            else
            {
                this._parent.IsPhotoTakingInProgress = false;
            }
        }

        /// <summary>
        /// Adds the picture.
        /// </summary>
        /// <param name="photo">The photo.</param>
        private void AddPicture(MediaFile photo, string fileName)
        {
            // The photo is converted to bytes right away, so the view model holds the image data
            // rather than a file reference.
            this.Photos.Add(new PhotoViewModel(this, this._parent.ServiceAccessor.PhotoHelper.ConvertToByteArray(photo), this._parent.ServiceAccessor.PhotoHelper.GetPhotoName(fileName)));
            this._parent.IsPhotoTakingInProgress = false;
        }

        #endregion
    }
}
