using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// True gives full opacity and false gives half opacity, to show a disabled look.
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {

        ///<summary>
        /// Converts Bool to opacity 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws NullReferenceException on null and InvalidCastException on a value that is
            // not a bool.
            var opacity = (bool)value ? 1.0 : 0.5;
            return opacity;
        }

        ///<summary>
        /// Full opacity gives true back, so a two-way binding keeps the enabled state it showed
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value >= 1.0;
        }
    }
}
