/*
 * Lets the user edit a shipment's external-table values and write them back to that shipment.
 * OnNavigatedFrom receives a StatusViewModelParameter and loads the shipment content's
 * ExternalTableData into a dictionary keyed by Name, which the page binds to. SaveCommand first
 * checks RequiredFields against that dictionary, then copies every value into the shipment
 * content's ExtOrderFields under the same name, and finally navigates back with NextActionArgument
 * set to true.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    public class ExternalTablesViewModel : ViewModelBase
    {
        /// <summary>
        /// Created empty in Initialize; with no entries, validation always passes.
        /// </summary>
        public List<RequiredField> RequiredFields { get; private set; }
        /// <summary>
        /// Keyed by each entry's Name, so a key here matches a key written into ExtOrderFields on
        /// save.
        /// </summary>
        public Dictionary<string, ExternalTableDataEntity> ExternalTables
        {
            get => _externalTables;
            set
            {
                _externalTables = value;
                OnPropertyChanged(nameof(ExternalTables));
            }
        }

        public ICommand SaveCommand { get; private set; }

        public int OrderNo
        {
            get
            {
                int orderNo = 0;

                // Any missing link in the chain from parameter to shipment entity leaves the
                // result at 0.
                if (_statusViewModelParameter != null && 
                    _statusViewModelParameter.SelectedShipment !=null && 
                    _statusViewModelParameter.SelectedShipment.ShipmentEntity != null)
                {
                    // OrderNo is nullable here, so a shipment entity without an order number
                    // gives 0.
                    orderNo = _statusViewModelParameter.SelectedShipment.ShipmentEntity.OrderNo ?? 0;
                }

                return orderNo;
            }
        }

        /// <summary>
        /// Gives 0 until a parameter with a selected shipment has arrived through OnNavigatedFrom.
        /// </summary>
        public int OrderInternalNo
        {
            get
            {
                int orderInternalNo = 0;

                if (_statusViewModelParameter != null &&
                    _statusViewModelParameter.SelectedShipment != null)
                {
                    orderInternalNo = _statusViewModelParameter.SelectedShipment.OrderInternalNo;
                }

                return orderInternalNo;
            }
        }

        /// <summary>
        /// Set only by OnNavigatedFrom; SaveAction does nothing while it is null.
        /// </summary>
        private StatusViewModelParameter _statusViewModelParameter;
        private Dictionary<string, ExternalTableDataEntity> _externalTables;

        private int _workflowId;
        private int _statusId;

        public ExternalTablesViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        private void Initialize()
        {
            SaveCommand = new Command(SaveAction);
            _externalTables = new Dictionary<string, ExternalTableDataEntity>();
            RequiredFields = new List<RequiredField>();
        }

        /// <summary>
        /// Nothing is written and no navigation happens when validation fails; the user stays on
        /// the page with the alert.
        /// </summary>
        private async void SaveAction()
        {
            if (_statusViewModelParameter != null && ValidateRequiredFields())
            {
                // Set before going back; OnNavigatedFrom resets it to false on each arrival.
                NextActionArgument = true;
                UpdateExternalTables(_externalTables);
                await ServiceAccessor.NavigationManager.GoBack(NavigationAction.ExternalTablesPage);
            }
        }

        /// <summary>
        /// A required field counts as missing in two ways: its id is a dictionary key and that
        /// entry's Value is null or empty, or its id is not a key and IsValueSet is null or false.
        /// For example, missing fields "Weight" and "Seal" produce the lines "-Weight" and "-Seal"
        /// under the localized heading.
        /// </summary>
        private bool ValidateRequiredFields()
        {
            var allreadyMissedFields = new List<string>();
            var valid = true;

            foreach (var requiredField in RequiredFields)
            {
                // The lookup uses RequiredFieldId, so a required field only matches an entry whose
                // Name equals that id.
                if(ExternalTables.ContainsKey(requiredField.RequiredFieldId))
                {
                    var externalTableData = ExternalTables[requiredField.RequiredFieldId];

                    if ((externalTableData.Value == null) || (externalTableData.Value == string.Empty))
                    {
                        allreadyMissedFields.Add("-" + requiredField.RequiredFieldName);
                    }
                }
                else
                {
                    if ((!requiredField.IsValueSet.HasValue) || (!requiredField.IsValueSet.Value))
                    {
                        allreadyMissedFields.Add("-" + requiredField.RequiredFieldName);
                    }
                }
            }

            if (allreadyMissedFields.Count() > 0)
            {
                valid = false;
                string missedFields = string.Join(System.Environment.NewLine, allreadyMissedFields);
                ServiceAccessor.DialogManager.DisplayAlert(
                    "Required",
                     ServiceAccessor.LocalizationManager.DynamicResourceLoader["RequiredFieldMissingText"] + ": " +
                        System.Environment.NewLine + System.Environment.NewLine
                        + missedFields + " "
                );
            }

            return valid;
        }

        /// <summary>
        /// Works on the _externalTables field and needs a selected shipment with content, which
        /// SaveAction ensures by checking the parameter first.
        /// </summary>
        private void UpdateExternalTables(Dictionary<string, ExternalTableDataEntity> externalTableDatas)
        {
            foreach (var externalTable in _externalTables.Values)
            {
                decimal valueAsDecimal;

                // AllowDecimalPoint alone admits digits with one optional point in invariant form,
                // so "12.50" parses while "-3", "1,000" or text with spaces fails and is stored
                // unchanged.
                if (decimal.TryParse(externalTable.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out valueAsDecimal))
                {
                    externalTable.Value = valueAsDecimal.ToString();
                }

                // The indexer adds a missing key or overwrites an existing one.
                _statusViewModelParameter.SelectedShipment.ShipmentContentEntity.ExtOrderFields[externalTable.Name] = externalTable.Value;
            }
        }

        /// <summary>
        /// Requires the parameter's SelectedShipment to be non-null; a repeated Name in the list
        /// makes Add throw ArgumentException.
        /// </summary>
        private void LoadParameters(List<ExternalTableDataEntity> externalTableDatas)
        {
            _externalTables.Clear();
            _workflowId = _statusViewModelParameter.SelectedShipment.WorkflowId;
            _statusId = _statusViewModelParameter.OrderStatusTextId;

            foreach (var item in externalTableDatas)
                _externalTables.Add(item.Name, item);

            // Raised after the dictionary is refilled in place, since mutating it does not go
            // through the ExternalTables setter.
            OnPropertyChanged(nameof(OrderNo));
            OnPropertyChanged(nameof(OrderInternalNo));
            OnPropertyChanged(nameof(ExternalTables));
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            base.OnNavigatedFrom(previousAction, argument, false);
            NextActionArgument = false;

            // Any other argument keeps the previous parameter and dictionary contents.
            if (argument is StatusViewModelParameter && ((StatusViewModelParameter)argument) != null)
            {
                _statusViewModelParameter = argument as StatusViewModelParameter;
                LoadParameters(_statusViewModelParameter.SelectedShipment.ShipmentContentEntity.ExternalTableData);
            }
        }
    }
}
