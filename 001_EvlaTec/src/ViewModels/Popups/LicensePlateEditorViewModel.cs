/*
 * Backs a popup that edits a tour's truck and trailer license plates. OnNavigatedFrom must run
 * first with a LicensePlaterEditorParameter. It fills the editable plates, picks the title, and
 * remembers where to return and which tour to update. Save then hands the entered plates back to
 * that page with IsSaved set. Afterwards it stores them through the truck-and-trailer business
 * layer on a background task.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Popups
{
    public class LicensePlateEditorViewModel : PopupViewModelBase
    {
        private bool _isTaskRunning;
        private string _truckLicensePlate = string.Empty;
        private string _trailerLicensePlate = string.Empty;
        private string _editorTitle = string.Empty;
        private bool _isValidationEnabled;
        /// <summary>
        /// Page to go back to after saving, replaced by the parameter's ReturnAction on each
        /// navigation.
        /// </summary>
        private NavigationAction _returnAction = NavigationAction.MenuPage;

        /// <summary>
        /// Tour identifier copied into the stored entity's TourId.
        /// </summary>
        private int _tourInternalNumber;

        public LicensePlateEditorViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        public bool IsValidationEnabled
        {
            get => _isValidationEnabled;
            set
            {
                _isValidationEnabled = value;
                OnPropertyChanged(nameof(IsValidationEnabled));
            }
        }

        public string EditorTitle
        {
            get => _editorTitle;
            set
            {
                _editorTitle = value;
                OnPropertyChanged(nameof(EditorTitle));
            }
        }

        public string TruckLicensePlate
        {
            get => _truckLicensePlate;
            set
            {
                _truckLicensePlate = value;
                OnPropertyChanged(nameof(TruckLicensePlate));
            }
        }

        public string TrailerLicensePlate
        {
            get => _trailerLicensePlate;
            set
            {
                _trailerLicensePlate = value;
                OnPropertyChanged(nameof(TrailerLicensePlate));
            }
        }

        public ICommand SaveCommand { get; private set; }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            // This is a direct cast. A null argument makes the next line throw, and any other type
            // throws on the cast itself.
            var parameter = (LicensePlaterEditorParameter) argument;

            TruckLicensePlate = parameter.TruckLicensePlate;
            TrailerLicensePlate = parameter.TrailerLicensePlate;
            IsValidationEnabled = parameter.IsValidationEnabled;

            // Validation mode only changes the title resource key here, and both keys are looked
            // up in the current language.
            if (IsValidationEnabled)
            {
                EditorTitle = ServiceAccessor.LocalizationManager.DynamicResourceLoader[
                    "LicensePlateEditorTitleForValidation"];
            }
            else
            {
                EditorTitle = ServiceAccessor.LocalizationManager.DynamicResourceLoader
                    ["LicensePlateEditorTitle"];
            }

            _returnAction = parameter.ReturnAction;
            _tourInternalNumber = parameter.TourInternalNumber;

            base.OnNavigatedFrom(previousAction, argument);
        }

        private async void Save()
        {
            // The entity is captured before any await, so the stored values are the ones shown
            // when Save was tapped.
            var licensePlatesRequest = new ShipmentTruckAndTrailerEntity
            {
                LorryLicensePlate = TruckLicensePlate,
                TrailerLicensePlate = TrailerLicensePlate,
                TourId = _tourInternalNumber
            };

            // Only the plates and IsSaved are filled in, so the return page gets the typed values
            // rather than a stored result.
            var parameter = new LicensePlaterEditorParameter();
            parameter.TruckLicensePlate = TruckLicensePlate;
            parameter.TrailerLicensePlate = TrailerLicensePlate;
            parameter.IsSaved = true;

            // Navigation back happens before the insert starts. The caller therefore sees the new
            // plates even when the insert is skipped or throws afterwards.
            await ServiceAccessor.NavigationManager.GoBackFromPopup(_returnAction,
                PopupNavigationAction.CloseLicensePlateEditor, parameter);

            // Skips the insert while an earlier one is still running. The flag is set and cleared
            // on the calling thread around the task, so a second quick tap sees it.
            if (_isTaskRunning == false)
            {
                _isTaskRunning = true;
                // The insert runs on a pool thread. The cast requires TruckAndTrailerBLL to be a
                // SynchronizableContentBLL of this entity type.
                await Task.Run(() =>
                {
                    ((SynchronizableContentBLL<ShipmentTruckAndTrailerEntity>) ServiceAccessor.TruckAndTrailerBLL)
                        .Insert(licensePlatesRequest);
                });
                _isTaskRunning = false;
            }
        }

        private void Initialize()
        {
            SaveCommand = new Command(Save);
        }
    }
}
