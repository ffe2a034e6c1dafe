/*
 * Maps a shipment workflow status to a theme icon through ImageProviderExtension, using the key
 * ShipmentPickupIcon or ShipmentDeliveryIcon. Every other status maps to null, and the conversion
 * works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;

namespace EvlaTec.Converters
{
    /// <summary>
    /// The theme's pickup or delivery icon for a station's status type; other types show none.
    /// </summary>
    public class WorkflowStatusToStatusIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ShipmentWorkflowStatusType; a null value or any other type
            // throws on the cast.
            switch ((ShipmentWorkflowStatusType)value)
            {
                case ShipmentWorkflowStatusType.Pickup:
                    return new ImageProviderExtension().ProvideValue("ShipmentPickupIcon");
                case ShipmentWorkflowStatusType.Delivery:
                    return new ImageProviderExtension().ProvideValue("ShipmentDeliveryIcon");
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
