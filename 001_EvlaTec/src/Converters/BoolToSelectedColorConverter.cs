using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Chooses the resource color for a selected or an unselected item.
    /// </summary>
    public class BoolToSelectedColorConverter : IValueConverter
    {

        ///<summary>
        /// Converts Bool to Selected color
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = default;
            // Needs a non-null bool, and both resource keys must exist and hold a Color.
            if ((bool)value)
            {
                color = (Color)Application.Current.Resources["SelectedItemColor"];
            }
            else
            {
                color = (Color)Application.Current.Resources["IconsAndTextColor"];
            }
            
            return color;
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
