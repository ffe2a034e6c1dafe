/*
 * Collects what a shipment status upload carries: tour, station and shipment numbers, a status
 * text id, user, description, Base64 signature, related shipments, documents, extra statuses,
 * external order fields and the workflow status type.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.ViewModels.Controls;
using System.Collections.Generic;

namespace EvlaTec.DataClasses
{
    public class StatusUploadParameter
    {
        public int TourNo { get; set; }
        public int StationId { get; set; }
        public int ShipmentId { get; set; }
        public int ShipmentNo { get; set; }
        public int OrderStatusTextId { get; set; }
        public string User { get; set; }
        public string Description { get; set; }
        public string SignatureBase64 { get; set; }
        /// <summary>
        /// The three lists and the dictionary start empty, not null, so callers can add to them
        /// without creating them first.
        /// </summary>
        public List<ShipmentViewModel> Shipments { get; set; } = new List<ShipmentViewModel>();
        public List<DocumentViewModel> Documents { get; set; } = new List<DocumentViewModel>();
        public List<ShipmentStatusViewModel> AdditionalStatuses { get; set; } = new List<ShipmentStatusViewModel>();
        public Dictionary<string, string> ExternalOrderFields { get; set; } = new Dictionary<string, string>();
        public ShipmentWorkflowStatusType StatusType { get; set; }
    }
}
