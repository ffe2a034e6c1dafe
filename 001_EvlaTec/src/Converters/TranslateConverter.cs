using System;
using System.Globalization;
using Xamarin.Forms;
using EvlaTec.Localizations;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Shows a value (e.g. an event type) by the text whose key is the value's name.
    /// </summary>
    public class TranslateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : DynamicResourceLoader.Instance[value.ToString()];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
