/*
 * Wraps a shipment workflow status entity for a selectable list, raising a change notification
 * only for IsSelected.
 */
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Controls
{
    public class ShipmentStatusViewModel: ViewModelBase
    {
		public ShipmentStatusViewModel(ShipmentWorkflowStatusEntity entity)
		{
			StatusEntity = entity;
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		public string Text
		{
			// Null when no entity is set; Text raises no change notification.
			get { return StatusEntity?.Text; }
		}

		public ShipmentWorkflowStatusEntity StatusEntity { get; set; }
	}
}
