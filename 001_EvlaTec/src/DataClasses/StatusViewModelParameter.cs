/*
 * Carries the selected shipment and workflow status type into a status view model, with an
 * optional status text id and navigation flow.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.ViewModels.Controls;
using System.Collections.Generic;

namespace EvlaTec.DataClasses
{
    public class StatusViewModelParameter
    {
        public StatusViewModelParameter(ShipmentViewModel selectedShipment, ShipmentWorkflowStatusType wofklowStatusType)
        {
            SelectedShipment = selectedShipment;
            WorkflowStatusType = wofklowStatusType;
            // SelectedShipments starts empty; the constructor does not put the single selected
            // shipment into it.
            SelectedShipments = new List<ShipmentViewModel>();
        }
        public int OrderStatusTextId { get; set; }
        public ShipmentViewModel SelectedShipment { get; set; }
        public List<ShipmentViewModel> SelectedShipments { get; set; }
        public ShipmentWorkflowStatusType WorkflowStatusType { get; set; }
        public NavigationFlow NavigationFlow { get; set; }
    }
    
}
