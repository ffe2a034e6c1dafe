/*
 * Contract exposing a ShipmentBLL, navigation and template managers, and a query that returns
 * ShipmentViewModel lists filtered by workflow status type and an optional id.
 */
using System.Collections.Generic;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.ViewModels.Controls;

namespace EvlaTec.Interfaces.ViewModels
{
    public interface IShipmentViewModelParent
    {
        ShipmentBLL ShipmentBLL { get; }

        INavigationManager NavigationManager { get; }

        ITemplateManager TemplateManager { get; }

        List<ShipmentViewModel> GetSelectedShipments(ShipmentWorkflowStatusType statusType, int? id);
    }
}
