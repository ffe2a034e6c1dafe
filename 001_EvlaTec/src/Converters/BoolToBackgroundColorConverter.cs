using EvlaTec.DataClasses;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Picks a shipment button background color from the app resources.
    /// </summary>
    public class BoolToBackgroundColorConverter : IValueConverter
    {

        ///<summary>
        /// Converts Bool to color 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The theme created here is never read; the colors come from
            // Application.Current.Resources.
            var _theme = new AppSpedTheme();
            var returnColor = Color.Default;
            // Throws if value is null or not a bool, and the cast throws if a resource key is
            // missing or holds no Color.
            if ((bool)value)
            {
                returnColor = (Color)Application.Current.Resources["ShipmentSecondaryButtonBackgroundColor"];
            }
            else
            {
                returnColor = (Color)Application.Current.Resources["ShipmentButtonBackgroundColor"];
            }
            return returnColor;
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
