/*
 * Title-cases strings with the binding culture's TextInfo and passes any other value through
 * unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// "deutsch (deutschland)" becomes "Deutsch (Deutschland)".
    /// </summary>
    public class StringToTitleCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToTitleCase leaves words written wholly in capitals as they are.
            return value is string text ? culture.TextInfo.ToTitleCase(text) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
