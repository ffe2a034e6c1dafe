using EvlaTec.ViewModels.Controls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Sent messages go to column 1 and received ones to column 0, which places them on opposite
    /// sides of the grid.
    /// </summary>
    public class ChatMessageTypeToColumnIndexConverter : IValueConverter
    {

        ///<summary>
        /// Converts ChatMessage to ColumnIndex
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int columnIndex = 0;
            if ((bool)value)
            {
                columnIndex = 1;
            }
            else
            {
                columnIndex = 0;
            }
            return columnIndex;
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
