using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Turns a stored text into the type the bound property has (number, date, bool), and the
    /// value back into text. Empty text gives null.
    /// </summary>
    public class StringToDynamicTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;

            if (text == null || type == typeof(string) || type == typeof(object))
            {
                return value;
            }

            return text.Length == 0 ? null : System.Convert.ChangeType(text, type, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : System.Convert.ToString(value, culture);
        }
    }
}
