using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Text is always bold; a true value adds italic as well.
    /// </summary>
    public class BoolToFontAttributesConverter : IValueConverter
    {

        ///<summary>
        /// Converts Bool to FontAttribute 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fontAttribute = Xamarin.Forms.FontAttributes.Bold;
            // Null stays plain bold, but a non-null value that is not a bool throws on the cast.
            if (value!=null)
            {
                fontAttribute = (bool)value ? Xamarin.Forms.FontAttributes.Bold | Xamarin.Forms.FontAttributes.Italic : fontAttribute;
            }
            return fontAttribute;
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
