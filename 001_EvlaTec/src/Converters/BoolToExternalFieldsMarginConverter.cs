using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Adds 15 units of vertical margin when the value is true.
    /// </summary>
    public class BoolToExternalFieldsMarginConverter : IValueConverter
    {

        ///<summary>
        /// Converts Bool to margin value
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var margin = new Thickness(0, 0, 0, 0);
            // Anything that is not a boxed true, null included, gives a zero margin and never
            // throws.
            if(value is bool && (bool)value is true)
            {
                margin = new Thickness(0, 15, 0, 15);
            }
            return margin;
        }

        ///<summary>
        /// ConvertBack not implemented
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
