/*
 * Lets the user attach a single photo for one document type of an order, either from the camera or
 * the gallery, and remove it again. A picked photo becomes a ShipmentStatusDocumentEntity with
 * base64 image data, is kept in Photo, and is immediately passed to the status business layer
 * inside a new status record that carries OrderNo and OrderInternalNo. Accessor must be set before
 * any button is pressed, since capture, naming, conversion and insertion all go through it. After
 * each add or delete, the three buttons' enabled states are flipped rather than recomputed.
 */
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Helpers;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls.StandAlone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalTablePhotoView : ContentView
    {
        public static readonly BindableProperty AccessorProperty = BindableProperty.Create(nameof(Accessor), typeof(ServiceAccessor), typeof(ExternalTablePhotoView), null);
        public static readonly BindableProperty DocTypeIdProperty = BindableProperty.Create(nameof(DocTypeId), typeof(int), typeof(ExternalTablePhotoView), null);
        public static readonly BindableProperty OrderNoProperty = BindableProperty.Create(nameof(OrderNo), typeof(int), typeof(ExternalTablePhotoView), null);
        public static readonly BindableProperty OrderInternalNoProperty = BindableProperty.Create(nameof(OrderInternalNo), typeof(int), typeof(ExternalTablePhotoView), null);
        /// <summary>
        /// Changing PhotoName pushes the new text straight into the document name label through the
        /// change callback.
        /// </summary>
        public static readonly BindableProperty PhotoNameProperty = BindableProperty.Create(nameof(PhotoName), typeof(string), typeof(ExternalTablePhotoView), string.Empty, propertyChanged: OnPhotoNamePropertyChanged);
        /// <summary>
        /// Not set from outside in this code; the Photo setter keeps it in step with whether a
        /// photo is held.
        /// </summary>
        public static readonly BindableProperty IsPhotoSetProperty = BindableProperty.Create(nameof(IsPhotoSet), typeof(bool?), typeof(ExternalTablePhotoView), false);

        /// <summary>
        /// Plain backing field for Photo, so the entity itself is not bindable and raises no change
        /// notification.
        /// </summary>
        private ShipmentStatusDocumentEntity _photoEntity;

        public ExternalTablePhotoView()
        {
            InitializeComponent();
        }

        public ServiceAccessor Accessor
        {
            get { return (ServiceAccessor)GetValue(AccessorProperty); }
            set { SetValue(AccessorProperty, value); }
        }

        public int DocTypeId
        {
            get => (int)GetValue(DocTypeIdProperty);
            set => SetValue(DocTypeIdProperty, value);
        }

        public int OrderNo
        {
            get => (int)GetValue(OrderNoProperty);
            set => SetValue(OrderNoProperty, value);
        }

        public int OrderInternalNo
        {
            get => (int)GetValue(OrderInternalNoProperty);
            set => SetValue(OrderInternalNoProperty, value);
        }

        public string PhotoName
        {
            get { return (string)GetValue(PhotoNameProperty); }
            set { SetValue(PhotoNameProperty, value); }
        }

        public bool? IsPhotoSet
        {
            get => (bool?)GetValue(IsPhotoSetProperty);
            set => SetValue(IsPhotoSetProperty, value);
        }

        public ShipmentStatusDocumentEntity Photo
        {
            get => _photoEntity;
            // Assigning a non-null entity sets IsPhotoSet to true, and null sets it to false.
            set
            {
                _photoEntity = value;
                IsPhotoSet = value != null ? true : false;
            }
        }

        private static void OnPhotoNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ExternalTablePhotoView)bindable;
            control._lblDocumentName.Text = newValue.ToString();
        }

        private async void AddFromCameraButtonClicked(object sender, System.EventArgs e)
        {
            await TakePhoto();
        }

        private async void AddFromGalleryButtonClicked(object sender, System.EventArgs e)
        {
            await OpenPhoto();
        }

        private void DeleteButtonClicked(object sender, System.EventArgs e)
        {
            DeletePhoto();
        }

        private async System.Threading.Tasks.Task TakePhoto()
        {
            MediaFile photo = await Accessor.PhotoHelper.TakePhotoAsync();
            // A null result from the helper leaves Photo, the stored records and the button states
            // untouched.
            if (photo != null)
            {
                Upload(photo);
                ChangeButtonStates();
            }
        }

        private async System.Threading.Tasks.Task OpenPhoto()
        {
            MediaFile photo = await Accessor.PhotoHelper.OpenPhotoAsync();
            if (photo != null)
            {
                Upload(photo);
                ChangeButtonStates();
            }
        }

        private void Upload(MediaFile photo)
        {
            // Photo is assigned first so that the same entity is the one placed in the new status
            // record's document list.
            this.Photo = GetPhotoEntity(photo);

            var entity = new ShipmentStatusEntity();
            entity.PhotoDocuments = new System.Collections.Generic.List<ShipmentStatusDocumentEntity>();
            entity.PhotoDocuments.Add(Photo);

            entity.OrderStatusId = -1;
            entity.OrderNo = this.OrderNo;
            entity.OrderInternalNo = this.OrderInternalNo;
            // Only inserts; deleting the photo later clears Photo but makes no matching call here.
            Accessor.StatusBLL.Insert(entity);
        }

        private ShipmentStatusDocumentEntity GetPhotoEntity(MediaFile photo)
        {
            var entity = new ShipmentStatusDocumentEntity();

            // The album path is preferred when present, otherwise the file path is used to derive
            // the name.
            entity.FileName = Accessor.PhotoHelper.GetPhotoName(photo.AlbumPath != null ? photo.AlbumPath : photo.Path);
            entity.DMSDocTypeId = this.DocTypeId;
            // The extension is taken from the FileName just computed, so that line must run first.
            entity.FileExtension = Accessor.PhotoHelper.GetPhotoExtensionByName(entity.FileName);
            entity.ImageData = System.Convert.ToBase64String(Accessor.PhotoHelper.ConvertToByteArray(photo));

            return entity;
        }

        private void DeletePhoto()
        {
            // Going through the Photo setter also resets IsPhotoSet to false.
            this.Photo = null;
            ChangeButtonStates();
        }

        /// <summary>
        /// Each call inverts all three buttons. For example, starting with camera and gallery
        /// enabled and delete disabled, an add disables camera and gallery and enables delete, and
        /// a delete restores the start. The pairing holds only while the buttons begin in these
        /// opposite states and every add is followed by a delete.
        /// </summary>
        private void ChangeButtonStates()
        {
            _btnCameraAdd.IsEnabled = !_btnCameraAdd.IsEnabled;
            _btnGalleryAdd.IsEnabled = !_btnGalleryAdd.IsEnabled;
            _btnDelete.IsEnabled = !_btnDelete.IsEnabled;
        }
    }
}
